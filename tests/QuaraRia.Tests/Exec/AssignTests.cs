// Assignment of hole definitions to the analysed groups, and the operations on the assignment tree.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    /// <summary>
    /// Shares the Host collection because every test opens a part and writes library files into the
    /// test folder.
    /// </summary>
    [Collection("Host")]
    public class AssignTests
    {
        /// <summary>
        /// Opens the part before Settings writes the libraries, then analyses the part and assigns
        /// the definitions as the assignment page does.
        /// </summary>
        private static DrillExpressExecOperationsViewModel AssignPart()
        {
            ExecPart.OpenPart();
            return ExecPart.Assign(ExecPart.Settings());
        }

        [Fact]
        public void AssignsByColourSingleOrFirstOfSeveralCandidatesAndWritesTheTree()
        {
            DrillExpressExecOperationsViewModel vm = AssignPart();
            HoleGroupAssignViewModel[] groups = ExecPart.Groups(vm);

            // BODY has four groups (the counterbore pair, the drill, the three-step hole and the
            // chamfered hole), and PLATE adds its counterbore.
            Assert.Equal(5, vm.HoleGrpCount);
            Assert.Equal(new[] { "BODY", "PLATE" }, vm.HoleGrp_AssignTree.Select(s => s.SldName));
            // Names fill in %step1.diam% from the first step: 10 for the counterbores, 5 for the
            // drill and 12 for the three-step hole. The chamfered group has no definition, so it
            // gets the fixed unassigned name.
            Assert.Equal(new[] { "CB-A 10", "DR 5", "S3-A 12", "穴属性未定義の穴", "CB-A 10" }, groups.Select(g => g.HoleName));
            Assert.Equal("Auto,Auto,Auto,NoAssign,Auto", string.Join(",", groups.Select(g => g.HoleAssignMode)));
            // Only the groups matched by colour 30 are locked. Only the three-step group, which
            // both S3 definitions fit, is marked as having several definitions.
            Assert.Equal(new[] { true, false, false, false, true }, groups.Select(g => g.IsLock));
            Assert.Equal(new[] { false, false, true, false, false }, groups.Select(g => g.IsMultiDef));
            Assert.Equal(new[] { 2, 1, 2, 1, 2 }, groups.Select(g => g.HoleGroupAssignableList.Count));
            Assert.Equal(new[] { 30, 50, 60, -1, 30 }, groups.Select(g => g.DefHoleColor));
            Assert.Equal(new bool?[] { true, true, true, false, true }, groups.Select(g => g.IsHlGrpTpCreateChecked));
            // The undefined group leaves its plane and solid partly checked.
            Assert.Equal(new bool?[] { null, true }, vm.HoleGrp_AssignTree.Select(s => s.IsSldTpCreateChecked));
            Assert.Equal(4, vm.HoleGrp_AssignTree[0].SldPlaneList.Single().PlaneHoleCount);

            // The counterbores of both solids have the same candidates, which the bulk dialog intersects.
            Assert.Equal(new[] { "CB-A", "CB-B" }, groups[0].HoleGroupAssignableList.Intersect(groups[4].HoleGroupAssignableList).Select(c => c.HoleCommnet));
            // The candidates of a counterbore group and of the three-step group have no definition
            // in common.
            Assert.Empty(groups[0].HoleGroupAssignableList.Intersect(groups[2].HoleGroupAssignableList));

            // Coordinates are relative to TOP, whose origin is Z 10; the hole runs from world Z 10
            // to 0, so its top is 0 and its bottom -10.
            HoleGeometryAssign second = groups[0].HoleGeometries[1];
            Assert.Equal(new[] { 30, 10, 0, -10, 0, -10.0 }, new[] { second.HoleTop_X, second.HoleTop_Y, second.HoleTop_Z, second.HoleBtm_Z, second.HoleTop_vz, second.HoleBtm_vz });
            // Steps keep their order from the opening: the 10 mm counterbore first, then the 6 mm
            // bore.
            Assert.Equal(new[] { 10, 6.0 }, second.HoleSteps.Select(s => s.DiamTop));

            // The written tree has one entry per solid, tags 5 and 6, and lists BODY's groups by
            // name under its plane.
            JArray json = JArray.Parse(File.ReadAllText(GCDrillExpressGetFilePath.JsonHoleGroupAssignPath()));
            Assert.Equal(new[] { 5, 6 }, json.Select(s => (int)s["SldTag"]));
            Assert.Equal(new[] { "CB-A 10", "DR 5", "S3-A 12", "穴属性未定義の穴" }, json[0]["SldPlaneList"][0]["PlaneHoleList"].Select(g => (string)g["HoleName"]));
            Assert.Equal(2, json[0]["SldPlaneList"][0]["PlaneHoleList"][0]["HoleGeometries"].Count());
        }

        [Fact]
        public void ToolPlaneChangeConvertsCoordinatesMovesTheGroupAndMergesPlaneRows()
        {
            DrillExpressExecOperationsViewModel vm = AssignPart();
            HoleGroupAssignViewModel cbore = ExecPart.Groups(vm)[0];
            ToolPlaneInfo top = vm.TlPlaneList.ToolPlanes[0], bottom = vm.TlPlaneList.ToolPlanes[1];

            // Re-expresses the counterbore group in the BOTTOM frame, which sits at world Z 0 with
            // Y and Z negated.
            HoleAssignOperationModel.ChangeToolPlaneConvertHoleCoordinates(top, bottom, cbore);

            // Seen from the bottom, the hole opens at Z 0 and runs to -10 along -Z, Y mirrored.
            HoleGeometryAssign hole = cbore.HoleGeometries[0];
            Assert.Equal(new[] { 4, 0, -1.0 }, new[] { cbore.HolePlane, cbore.HoleTop_vz, cbore.HoleAxis_Z });
            Assert.Equal(new[] { 10, -10, 0, 10, -10, -10.0 }, new[] { hole.HoleTop_X, hole.HoleTop_Y, hole.HoleTop_Z, hole.HoleBtm_X, hole.HoleBtm_Y, hole.HoleBtm_Z });
            // The counterbore step, which runs from world Z 6 to 10, now reads -6 and -10.
            Assert.Equal(new[] { -6, -10.0 }, new[] { hole.HoleSteps[0].StepTop_Z, hole.HoleSteps[0].StepBtm_Z });
            // The candidates are converted as well, and each one labels itself with the new plane.
            HoleGroupAssignViewModel other = cbore.HoleGroupAssignableList[1];
            Assert.Equal("BODY/BOTTOM", other.SolidPlaneInfo);
            Assert.Equal(0, other.HoleGeometries[0].HoleTop_Z, 9);

            // Moving the group to BOTTOM opens a new plane row for it on BODY, placed after TOP.
            vm.HoleGroupToolPlaneChange(cbore, bottom, vm.TlPlaneList);
            var planes = vm.HoleGrp_AssignTree[0].SldPlaneList;
            Assert.Equal(new[] { "TOP:2,3,4", "BOTTOM:1" }, planes.Select(p => p.PlaneName + ":" + string.Join(",", p.PlaneHoleList.Select(g => g.GroupId))));
            // The new row offers the analysis plane list itself rather than a copy.
            Assert.Same(vm.TlPlaneList.ToolPlanes, planes[1].ToolPlaneAssignableList);
            // TOP stays partly checked because it still holds the unassigned group 4.
            Assert.Equal(new bool?[] { null, true }, planes.Select(p => p.IsPlnTpCreateChecked));

            // Pointing the BOTTOM row at TOP leaves two TOP rows. The merge folds them into one,
            // with the groups in id order.
            planes[1].PlaneId = top.holeplane;
            planes[1].PlaneName = top.planename;
            vm.MergeToolPlaneHoleGroups(planes[1], vm);
            Assert.Equal(new[] { 1, 2, 3, 4 }, planes.Single().PlaneHoleList.Select(g => g.GroupId));
            Assert.Equal(4, planes[0].PlaneHoleCount);
        }

        [Fact]
        public void FiltersSelectionAssignmentChangeAndChecks()
        {
            DrillExpressExecOperationsViewModel vm = AssignPart();
            vm.HoleGroupFilter = new HoleGroupFilterViewModel(vm.HoleGrp_AssignTree);
            HoleGroupAssignPlaneViewModel bodyTop = vm.HoleGrp_AssignTree[0].SldPlaneList[0];
            // Lists the visible group ids, then one visibility flag per solid.
            string Shown() => string.Join(",", ExecPart.Groups(vm).Where(g => g.IsVisible).Select(g => g.GroupId))
                + "|" + string.Join(",", vm.HoleGrp_AssignTree.Select(s => s.IsVisible ? 1 : 0));

            // The text is trimmed and matched without regard to case, so " cb " finds both CB-A
            // groups, one on each solid.
            vm.FilterHoleGroupAssignTreeVisiblity(" cb ", vm.HoleGroupFilter);
            Assert.Equal("1,5|1,1", Shown());
            vm.FilterHoleGroupAssignTreeVisiblity("dr", vm.HoleGroupFilter);
            Assert.Equal("2|1,0", Shown());
            Assert.Equal("TOP", vm.HoleGroupFilter.FilterPlaneList.Single().PlaneName);
            vm.HoleGroupFilter.FilterPlaneList[0].IsPlaneVisible = false;
            // A hidden plane hides its groups whatever the text, and every solid is hidden with
            // them.
            vm.FilterHoleGroupAssignTreeVisiblity("", vm.HoleGroupFilter);
            Assert.Equal("|0,0", Shown());
            Assert.False(bodyTop.IsVisible);
            vm.ResetHoleGroupFilter();
            Assert.Equal("1,2,3,4,5|1,1", Shown());

            vm.FilterHoleGroupAssignTreePopupList("");
            Assert.Equal(new[] { "CB-A 10", "DR 5", "S3-A 12", "穴属性未定義の穴" }, vm.HoleGroupPopupList.Select(g => g.HoleName));
            vm.FilterHoleGroupAssignTreePopupList("S3");
            Assert.Equal(3, vm.HoleGroupPopupList.Single().GroupId);

            HoleGroupAssignViewModel[] groups = ExecPart.Groups(vm);
            groups[1].IsChangeSelected = groups[2].IsChangeSelected = true;
            Assert.Equal(new[] { 2, 3 }, vm.GetChangeSelectHoleGroupList().Select(g => g.GroupId));

            // Another candidate of group 3 takes its place in the tree.
            HoleGroupAssignViewModel s3b = groups[2].HoleGroupAssignableList[1];
            vm.HoleGroupAssignChange(s3b);
            vm.SortHoleGroupAssign();
            Assert.Same(s3b, bodyTop.PlaneHoleList[2]);
            // The candidate replaced group 3 rather than being added, so the row still holds four
            // groups.
            Assert.Equal(4, bodyTop.PlaneHoleList.Count);

            // Checking the plane row checks its groups and their holes; the solid follows on sort.
            bodyTop.IsPlnTpCreateChecked = true;
            // The check reaches the unassigned group and every hole geometry too.
            Assert.All(bodyTop.PlaneHoleList, g => Assert.True(g.IsHlGrpTpCreateChecked == true && g.HoleGeometries.All(h => h.IsHlGeoTpCreateChecked)));
            vm.SortHoleGroupAssign();
            // With its only row checked, the solid reads true rather than partly checked.
            Assert.True(vm.HoleGrp_AssignTree[0].IsSldTpCreateChecked);
        }
    }
}
