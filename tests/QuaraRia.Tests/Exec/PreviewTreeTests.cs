// The toolpath preview: the four tree orders and moving operations, tools, planes and solids.
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    /// <summary>
    /// Works on an in-memory list only and opens no part.
    /// </summary>
    public class PreviewTreeTests
    {
        /// <summary>Sorted operations as "solid plane tool"; OpId keeps the first position.</summary>
        private static TpOperationList Ops()
        {
            // Six operations: two identical S1/P1/T10 entries, then S1/P2 with T10 and T20, then
            // S2/P1 with T20 and T30. OpId and SortedTpId both start as the index, 0 to 5.
            var list = new TpOperationList();
            foreach (string op in new[] { "1 1 10", "1 1 10", "1 2 10", "1 2 20", "2 1 20", "2 1 30" })
            {
                int[] v = op.Split(' ').Select(int.Parse).ToArray();
                list.OperationList.Add(new TpOperationAssign
                {
                    OpId = list.OperationList.Count, SortedTpId = list.OperationList.Count, SldTag = v[0], SldName = "S" + v[0],
                    HolePlane = v[1], PlaneName = "P" + v[1], ToolTypeNum = (int)MCToolType.DRILL, UseTool = new TpUseToolInfoViewModel { ToolNum = v[2], ToolName = "T" + v[2] }
                });
            }
            return list;
        }

        /// <summary>
        /// OperNumber is one more than the position, so operations 0 and 1 print as (1,2).
        /// </summary>
        private static string Ops(IEnumerable<TpOperationViewModel> ops) => "(" + string.Join(",", ops.Select(o => o.OperNumber)) + ")";
        /// <summary>
        /// Each level prints its own operations in parentheses and then its children, so empty
        /// parentheses mark a level that only groups.
        /// </summary>
        private static string Tree(IEnumerable<TpOperationSolidViewModel> solids) =>
            string.Concat(solids.Select(s => "S" + s.SldTag + "[" + string.Concat(s.SldTpPlaneList.Select(Tree)) + string.Concat(s.SldTpToolList.Select(Tree)) + "]"));
        private static string Tree(TpOperationPlaneViewModel p) =>
            "P" + p.PlaneId + Ops(p.PlaneTpOperationList) + string.Concat(p.PlaneTpToolList.Select(Tree));
        private static string Tree(TpOperationToolViewModel t) =>
            t.ToolName + Ops(t.ToolOperationList) + string.Concat(t.ToolPlaneList.Select(Tree)) + Tree(t.ToolSolidList);
        /// <summary>
        /// Prints the OpIds in list order, which shows where each original operation moved.
        /// </summary>
        private static string Order(TpOperationList list) => string.Join(",", list.OperationList.Select(o => o.OpId));

        [Fact]
        public void EachTreeOrderGroupsTheSortedOperations()
        {
            TpOperationList list = Ops();
            // Operations with the same solid, plane and tool share one node; T20 under S1/P2 and
            // T20 under S2/P1 stay apart under their own solids.
            Assert.Equal("S1[P1()T10(1,2)P2()T10(3)T20(4)]S2[P1()T20(5)T30(6)]", Tree(CreateTpOperationModel.SetSolidPlaneToolTree(list)));
            Assert.Equal("S1[T10()P1(1,2)P2(3)T20()P2(4)]S2[T20()P1(5)T30()P1(6)]", Tree(CreateTpOperationModel.SetSolidToolPlaneTree(list)));
            Assert.Equal("T10()S1[P1(1,2)P2(3)]T20()S1[P2(4)]S2[P1(5)]T30()S2[P1(6)]", string.Concat(CreateTpOperationModel.SetToolSolidPlaneTree(list).Select(Tree)));
            // The tool-only order joins T20 across both solids, as operations 4 and 5.
            Assert.Equal("T10(1,2,3)T20(4,5)T30(6)", string.Concat(CreateTpOperationModel.SetToolOnlyTree(list).Select(Tree)));
            TpOperationSolidViewModel s1 = CreateTpOperationModel.SetSolidPlaneToolTree(list)[0];
            // S1 holds four operations, its P2 holds two, and T10 under P1 holds two.
            Assert.Equal(new[] { 4, 2, 2 }, new[] { s1.SolidOperationCount, s1.SldTpPlaneList[1].PlaneOperationCount, s1.SldTpPlaneList[0].PlaneTpToolList[0].ToolOperationCount });
        }

        [Fact]
        public void MovesInEachPreviewModeRenumberTheList()
        {
            TpOperationList list = Ops();
            // The operations at positions 0 and 1 exchange places.
            CreateTpOperationModel.MoveTpOperationByOperation(0, 1, ref list);
            Assert.Equal("1,0,2,3,4,5", Order(list));

            // Mode 0: T20 of S1/P2 above the T10 run of that plane; then P2 of S1 above P1.
            list = Ops();
            // The 0 names the solid-plane-tool order the node comes from, and true moves the node
            // up, here putting the T20 operation ahead of operation 2.
            CreateTpOperationModel.MoveTpOperationByTool(CreateTpOperationModel.SetSolidPlaneToolTree(list)[0].SldTpPlaneList[1].PlaneTpToolList[1], 0, true, ref list);
            Assert.Equal("0,1,3,2,4,5", Order(list));
            list = Ops();
            // The plane moves as a block, with both of its operations placed ahead of P1's two.
            CreateTpOperationModel.MoveTpOperationByPlane(CreateTpOperationModel.SetSolidPlaneToolTree(list)[0].SldTpPlaneList[1], 0, true, ref list);
            Assert.Equal("2,3,0,1,4,5", Order(list));

            // Mode 1: S1 below S2.
            list = Ops();
            // False moves S1 down past S2, carrying all four of its operations with it.
            CreateTpOperationModel.MoveTpOperationBySolid(CreateTpOperationModel.SetSolidToolPlaneTree(list)[0], 1, false, ref list);
            Assert.Equal("4,5,0,1,2,3", Order(list));

            // Mode 2: under T20, S2 moves above S1 (and back down).
            list = Ops();
            // Under T20, S1 holds operation 3 and S2 holds operation 4; moving S2 up swaps only
            // those two and leaves the T10 and T30 operations in place.
            CreateTpOperationModel.MoveTpOperationBySolid(CreateTpOperationModel.SetToolSolidPlaneTree(list)[1].ToolSolidList[1], 2, true, ref list);
            Assert.Equal("0,1,2,4,3,5", Order(list));
            // The tree is rebuilt first, so S2 now comes first, and moving it down restores the
            // list.
            CreateTpOperationModel.MoveTpOperationBySolid(CreateTpOperationModel.SetToolSolidPlaneTree(list)[1].ToolSolidList[0], 2, false, ref list);
            Assert.Equal("0,1,2,3,4,5", Order(list));

            // Mode 3: T30 above the whole T20 run.
            list = Ops();
            // T30's single operation moves ahead of operations 3 and 4, the whole T20 run.
            CreateTpOperationModel.MoveTpOperationByTool(CreateTpOperationModel.SetToolOnlyTree(list)[2], 3, true, ref list);
            Assert.Equal("0,1,2,5,3,4", Order(list));
            // After the move, SortedTpId again runs 0 to 5 in list order.
            Assert.Equal(Enumerable.Range(0, 6), list.OperationList.Select(o => o.SortedTpId));
        }
    }
}
