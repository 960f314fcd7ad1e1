// From the assigned groups to the toolpath operations: tool search, tool assignment with its
// errors, and sorting by a sort file.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, so these tests never overlap
    /// with other "Host" tests that open parts and write files in TestHost.Folder.
    /// </summary>
    [Collection("Host")]
    public class ToolpathTests
    {
        [Fact]
        public void SearchedToolsBecomeOperationsOrErrorsAndSortByTheSortFile()
        {
            // Each step feeds the next: Assign reads the part opened just before it, and
            // SearchTools needs both the settings and the assigned groups.
            DrillExpressSettingsViewModel settings = ExecPart.Settings();
            ExecPart.OpenPart();
            DrillExpressExecOperationsViewModel vm = ExecPart.Assign(settings);
            ObservableCollection<OpToolSearch> results = ExecPart.SearchTools(settings, vm);
            var logs = new List<LogString>();
            var errors = new List<TpOpAssignError>();

            // Operations go to ops and unassignable steps go to errors; the returned flag is true
            // when at least one error was recorded.
            bool isError = CreateTpOperationModel.SetSelectTooltoHoleGroup(settings.GCDrillGVal.GCSettings.op_library_folder, vm.HoleGrp_AssignTree,
                results, ref logs, out TpOperationList ops, ref errors);

            // The drill's own 5 mm tool is missing, so its tool-absent cycle with the 4.5 mm drill
            // stands in; the three-step hole's tap is missing with no fallback: an error.
            string Row(TpOperationAssign o) => $"{o.GroupId}.{o.Step} {o.CycleMcamGp}/{o.OpId} T{o.UseTool.ToolNum}{(o.IsExistTlCycle ? "" : " noTool")}";
            // Row prints "group.step group/opId Ttool", plus " noTool" for a tool-absent cycle.
            // Group 3 has no row because its only step became the error, and step 1.2 yields two
            // operations with tools T2 and T3.
            Assert.Equal(new[] { "1.1 CBORE/1 T1", "1.2 DRILL6/1 T2", "1.2 DRILL6/2 T3", "2.1 DRILL45/1 T4 noTool", "5.1 CBORE/1 T1", "5.2 DRILL6/1 T2", "5.2 DRILL6/2 T3" },
                ops.OperationList.Select(Row));
            Assert.True(isError);
            TpOpAssignError error = errors.Single();
            // The error points to group 3, step 1.
            Assert.Equal(new[] { 3, 1 }, new[] { error.HoleAssign.GroupId, error.Step });
            Assert.Contains("工具無工程が定義されていないため", error.ErrorMessage);
            // Index 0 is the first counterbore row (1.1) and index 3 is the tool-absent 2.1 drill
            // row.
            TpOperationAssign cbore = ops.OperationList[0], drill = ops.OperationList[3];
            // The operation file is resolved through op_library_folder, so it equals the library
            // path ExecPart wrote.
            Assert.Equal(ExecPart.LibPath, cbore.CycleMcamOp);
            Assert.Equal("カウンタボア", cbore.UseTool.ToolType);
            // Plane faces and the tip cone of a blind end are not machined.
            Assert.Equal(new[] { "1", "4" }, cbore.StepGeometry.Select(g => string.Join(",", g.FaceList)));
            // The tool-absent drill step has a single geometry, covering face 7.
            Assert.Equal("7", string.Join(",", drill.StepGeometry.Single().FaceList));
            // The first counterbore geometry starts at Z 0, X 10.
            Assert.Equal(new[] { 0.0, 10 }, new[] { cbore.StepGeometry[0].StepTop_Z, cbore.StepGeometry[0].StepTop_X });
            // A negative SortedTpId marks an operation that has not been sorted yet.
            Assert.True(ops.OperationList.All(o => o.SortedTpId < 0));

            // Solid and plane first; tool types in the file's order; drills by diameter.
            settings.PathSortVM.PathSortFilePath = TestHost.Folder + "exec.srtdef";
            // The file sets priority 2 and one cycle item. It also lists three tool types and
            // sorts drills by tool diameter ascending, then hole depth descending. Mills are
            // sorted by tool diameter ascending.
            File.WriteAllText(settings.PathSortVM.PathSortFilePath, "{\"PathSortPriority\":2,\"CycleItems\":[\"ドリル/カウンタボア\"],"
                + "\"TlTypeItems\":[\"スポットドリル\",\"ドリル\",\"カウンタボア\"],\"CriteriaDrillItems\":[{\"OrderType\":\"ToolDiam\",\"Descent\":false},"
                + "{\"OrderType\":\"HoleDepth\",\"Descent\":true}],\"CriteriaMillItems\":[{\"OrderType\":\"ToolDiam\",\"Descent\":false}]}");
            // ReadSettings has to run after the file is written and before sorting, or
            // SortTpOperationList would use the previous keys.
            settings.PathSortVM.ReadSettings();
            TpOperationList sorted = CreateTpOperationModel.SortTpOperationList(settings, ops);
            // Groups 1 and 2 stay ahead of group 5. In both blocks, the counterbore that came
            // first before sorting now comes after the drilling operations.
            Assert.Equal(new[] { "1.2 DRILL6/1 T2", "2.1 DRILL45/1 T4 noTool", "1.2 DRILL6/2 T3", "1.1 CBORE/1 T1", "5.2 DRILL6/1 T2", "5.2 DRILL6/2 T3", "5.1 CBORE/1 T1" },
                sorted.OperationList.Select(Row));
            // Sorting renumbers SortedTpId as 0 to 6 in the new order.
            Assert.Equal(Enumerable.Range(0, 7), sorted.OperationList.Select(o => o.SortedTpId));

            // An operation-library folder on a network share keeps its leading double backslash.
            settings.GCDrillGVal.GCSettings.op_library_folder = @"\\server\ops\";
            // The search looks only at the first assigned group and skips
            // SetSelectTooltoHoleGroup. The path is built from the folder just set plus the file
            // name exec.mcam.
            Assert.Equal(@"\\server\ops\exec.mcam", CreateTpOperationModel.SearchOpToolfromToolLibraryEachHoleGroup(ExecPart.ToolLibPath, settings,
                ExecPart.Groups(vm)[0])[0].CycleToolList[0].CycleMcamOp);
        }

        [Fact]
        public void ToolAbsentOnlyStepIsFiledAsToolAbsentAndItsChamferGetsItsOwnError()
        {
            // The drill keeps only its tool-absent cycle; its tool-present one (5 mm drill, missing)
            // becomes the added chamfer's only cycle.
            DrillExpressSettingsViewModel settings = ExecPart.Settings();
            // The first step of the definition at index 2 is the one assigned to the drill group
            // read below.
            DefineStep step = settings.GCDrillGVal.GCSettings.HoleDefinition[2].hole_step[0];
            step.step_add_chamf = true;
            // This copies the reference to the tool-present cycle before the next line replaces
            // it; reversing the two lines would give the chamfer an empty cycle.
            step.add_chamfer_cycle.feature_range.Add(new DefineRange { exist_tool_cycle = step.step_feature.feature_range[0].exist_tool_cycle });
            step.step_feature.feature_range[0].exist_tool_cycle = new DefineCycle();
            // The definition is edited before the part is opened and groups are assigned, so the
            // assignment sees the edited steps.
            ExecPart.OpenPart();
            DrillExpressExecOperationsViewModel vm = ExecPart.Assign(settings);
            HoleGroupAssignViewModel drill = ExecPart.Groups(vm)[1];
            var logs = new List<LogString>();
            var errors = new List<TpOpAssignError>();

            // Only the drill group's search results are passed, so every operation and error comes
            // from that group.
            CreateTpOperationModel.SetSelectTooltoHoleGroup(TestHost.Folder, vm.HoleGrp_AssignTree,
                CreateTpOperationModel.SearchOpToolfromToolLibraryEachHoleGroup(ExecPart.ToolLibPath, settings, drill), ref logs, out TpOperationList ops, ref errors);

            // The drill step yields just its tool-absent DRILL45 operation, and the chamfer yields
            // no operation.
            TpOperationAssign op = ops.OperationList.Single();
            Assert.Equal("DRILL45 False", op.CycleMcamGp + " " + op.IsExistTlCycle);
            // The single error belongs to the chamfer, and its message ends with the same text the
            // first test checks with Contains.
            Assert.EndsWith("エラー:工具無工程が定義されていないため、ツールパスが作成されません", errors.Single().ErrorMessage);
        }

        [Fact]
        public void SortingWithoutKeysForAPassKeepsThatPasssOrder()
        {
            // New settings have read no sort file, so no tool-type or criteria keys exist for any
            // pass.
            var settings = new DrillExpressSettingsViewModel();
            var list = new TpOperationList();
            // This builds three operations with OpId 0, 1, 2 and SldTag 2, 1, 2.
            foreach (int solid in new[] { 2, 1, 2 })
                list.OperationList.Add(new TpOperationAssign { OpId = list.OperationList.Count, SldTag = solid });

            settings.PathSortVM.PathSortPriority = SettingPathSortViewModel.PathSortPriorityType.PsPriority2;
            // With priority 2, SldTag 1 (OpId 1) moves first, and the two SldTag 2 operations keep
            // their order 0 then 2.
            Assert.Equal(new[] { 1, 0, 2 }, CreateTpOperationModel.SortTpOperationList(settings, list).OperationList.Select(o => o.OpId));
            settings.PathSortVM.PathSortPriority = 0;
            // The same list passed with priority 0 comes back in its original order.
            Assert.Equal(new[] { 0, 1, 2 }, CreateTpOperationModel.SortTpOperationList(settings, list).OperationList.Select(o => o.OpId));
        }
    }
}
