/*
 * Checks the settings view models the editor pages use. The copy constructor deep-copies every
 * part, and a deep edit marks its hole and its list dirty until reset. Colour clashes are cleared
 * by step count, and groups are renamed, hidden and deleted only when unused. Steps follow their
 * standards through renumbering and renaming, and standard values are looked up by row or
 * constant.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    /// <summary>What the settings pages rest on: edit copies, dirty flags, colours, groups and standards.</summary>
    public class SettingsEditTests
    {
        /// <summary>
        /// Each step gets one range whose tool-present cycle has a single operation, which gives
        /// the dirty and copy tests a deep path to edit.
        /// </summary>
        private static DefineHole Hole(int id, int color, int steps, string group = "なし")
        {
            var hole = new DefineHole { hole_id = id, hole_comment = "穴" + id, hole_color = color, hole_def_group = group };
            for (int i = 1; i <= steps; i++)
            {
                var step = new DefineStep { step_id = i, step_standard_id = 1, step_standard_type = "DRILL", step_standard = "D" };
                var range = new DefineRange();
                range.exist_tool_cycle.operation_step.Add(new DefineOpTool { op_id = 1, op_tool_select = "SAME_OP_TOOL" });
                step.step_feature.feature_range.Add(range);
                hole.hole_step.Add(step);
            }
            return hole;
        }

        /// <summary>
        /// This builds one group, hole 1 with colour 10, and a table DRILL standard with id 1 and
        /// diameter 6. It ends by clearing the dirty flags so each test starts clean.
        /// </summary>
        private static DrillExpressSettingsViewModel Settings()
        {
            var vm = new DrillExpressSettingsViewModel();
            vm.HoleDefinitionVM.HoleDefGroupList.Add(new HoleDefGroup { hole_group_id = 0, hole_group_name = "なし" });
            vm.HoleDefinitionVM.HoleDefinitionList.Add(Hole(1, 10, 1));
            var std = new StandardItem { std_id = 1, std_name = "D", std_enum_type = EnumStdType.DRILL, std_enum_style = EnumStdStyle.Table };
            std.std_table_val.Add(new StandardValue { val_id = 1, diam = 6 });
            vm.HoleStandardVM.HoleStandardItems.Add(std);
            vm.HoleDefinitionVM.ResetPropertyIsDirty();
            return vm;
        }

        [Fact]
        public void EditsToACopyLeaveTheSource()
        {
            var src = Settings();
            src.HoleDefinitionVM.DefHole = src.HoleDefinitionVM.HoleDefinitionList[0];
            src.GCDrillGVal.GCSettings.HoleDefinition.Add(Hole(1, 10, 1));
            src.PathSortVM.CriteriaDrillItems.Add(new PathSortCriteria("ToolDiam", false));

            // The copy constructor is given a source that has a selected hole, a global definition
            // and a sort criterion, so each part can be checked separately.
            var copy = new DrillExpressSettingsViewModel(src);
            copy.HoleDefinitionVM.HoleDefinitionList[0].hole_step[0].step_feature.feature_range[0].exist_tool_cycle.operation_step[0].op_tool_select = "PREDIAM";
            copy.HoleDefinitionVM.DefHole.hole_color = 3;
            copy.HoleDefinitionVM.HoleDefGroupList[0].hole_group_name = "x";
            copy.HoleStandardVM.HoleStandardItems[0].std_table_val[0].diam = 8;
            copy.GCDrillGVal.GCSettings.HoleDefinition[0].hole_step.Clear();
            copy.GCDrillGVal.GCSettings.machine_definition = "m";
            copy.GCDrillConfig.HoleDefinition = "other.hldef";
            copy.PathSortVM.CriteriaDrillItems[0].Descent = true;
            copy.TopPageVM.ToolLibFile = "t";

            // Every edit to the copy, nested items included, leaves the source's value as it was.
            Assert.Equal("SAME_OP_TOOL", src.HoleDefinitionVM.HoleDefinitionList[0].hole_step[0].step_feature.feature_range[0].exist_tool_cycle.operation_step[0].op_tool_select);
            Assert.Equal(10, src.HoleDefinitionVM.DefHole.hole_color);
            Assert.Equal("なし", src.HoleDefinitionVM.HoleDefGroupList[0].hole_group_name);
            Assert.Equal(6, src.HoleStandardVM.HoleStandardItems[0].std_table_val[0].diam);
            Assert.Single(src.GCDrillGVal.GCSettings.HoleDefinition[0].hole_step);
            Assert.Equal("", src.GCDrillGVal.GCSettings.machine_definition);
            Assert.NotEqual("other.hldef", src.GCDrillConfig.HoleDefinition);
            Assert.False(src.PathSortVM.CriteriaDrillItems[0].Descent);
            Assert.Null(src.TopPageVM.ToolLibFile);
        }

        [Fact]
        public void AnEditDeepInADefinitionMakesItDirtyUntilReset()
        {
            var vm = Settings().HoleDefinitionVM;
            DefineHole hole = vm.HoleDefinitionList[0];
            Assert.False(vm.CheckPropertyIsDirty());

            // Sorting only changes the order shown, which is not an edit.
            vm.HoleDefSortMode = 1;
            Assert.False(vm.CheckPropertyIsDirty());

            // A change four levels down marks the step, its hole and the view model dirty.
            hole.hole_step[0].step_feature.feature_range[0].exist_tool_cycle.operation_step[0].op_tool_select = "SAMEDIAM";
            Assert.True(hole.hole_step[0].IsDirty);
            Assert.True(hole.IsDirty);
            Assert.True(vm.CheckPropertyIsDirty());
            // Reset clears the flags all the way down.
            vm.ResetPropertyIsDirty();
            Assert.False(hole.IsDirty);
            Assert.False(vm.CheckPropertyIsDirty());

            // Adding a step dirties the hole, and adding a definition dirties the list.
            hole.hole_step.Add(new DefineStep());
            Assert.True(hole.IsDirty);
            vm.ResetPropertyIsDirty();
            vm.HoleDefinitionList.Add(new DefineHole());
            Assert.True(vm.CheckPropertyIsDirty());
        }

        [Fact]
        public void AColourMayRepeatOnlyAcrossDifferentStepCounts()
        {
            var vm = new SettingHoleDefinitionViewModel();
            vm.HoleDefinitionList.Add(Hole(1, 10, 1));
            vm.HoleDefinitionList.Add(Hole(2, 10, 2));
            vm.HoleDefinitionList.Add(Hole(3, 10, 1));
            vm.HoleDefinitionList.Add(Hole(4, -1, 1));
            vm.HoleDefinitionList.Add(Hole(5, -1, 1));
            // Hole 3 has the same colour and step count as hole 1, so it loses colour 10; hole 2
            // keeps it because it has two steps. Holes 4 and 5 already have -1 and may share it.
            vm.CheckColorAndStepCountOverlap();
            Assert.Equal(new[] { 10, 10, -1, -1, -1 }, vm.HoleDefinitionList.Select(h => h.hole_color));

            // The definition being edited is checked against the others, not against itself.
            DefineHole edited = new DefineHole(vm.HoleDefinitionList[1]);
            // The copy of hole 2 has two steps; only hole 1 has colour 10, with one step, so it
            // keeps 10.
            vm.CheckColorAndStepCountOverlap(ref edited);
            Assert.Equal(10, edited.hole_color);
            edited.hole_step.RemoveAt(1);
            vm.CheckColorAndStepCountOverlap(ref edited);
            // With one step left, the copy now clashes with hole 1 and gets -1.
            Assert.Equal(-1, edited.hole_color);

            // A copy has its source's colour and step count, so it loses the colour.
            vm.CopyHoleDefinition(new DefineHole(vm.HoleDefinitionList[1]));
            // The new definition takes one more than the highest id, 5, which gives 6.
            Assert.Equal(6, vm.HoleDefinitionList.Last().hole_id);
            Assert.Equal(-1, vm.HoleDefinitionList.Last().hole_color);
        }

        [Fact]
        public void GroupsAreAddedRenamedHiddenAndDeletedOnlyWhenUnused()
        {
            var vm = Settings().HoleDefinitionVM;
            vm.AddGroup(new HoleDefGroup { hole_group_name = "一般穴" });
            HoleDefGroup group = vm.HoleDefGroupList.Single(g => g.hole_group_name == "一般穴");
            // The group gets the next id after the existing group 0.
            Assert.Equal(1, group.hole_group_id);
            vm.HoleDefinitionList.Add(Hole(2, 11, 1, "一般穴"));

            vm.EditGroup(new HoleDefGroup(group) { hole_group_name = "タップ穴" });
            Assert.Equal("タップ穴", group.hole_group_name);
            // Renaming also updates the definitions that refer to the group by name.
            Assert.Equal("タップ穴", vm.HoleDefinitionList[1].hole_def_group);

            group.IsVisibleGroup = false;
            vm.ResetHoleDefinitionVisible();
            // Hiding the group hides hole 2, while hole 1, in the other group, stays visible.
            Assert.Equal(new[] { true, false }, vm.HoleDefinitionList.Select(h => h.IsVisible));

            vm.DeleteGroup(group);
            // Hole 2 still uses the group, so the delete is refused.
            Assert.Equal(2, vm.HoleDefGroupList.Count);
            vm.DeleteHoleDefinition(vm.HoleDefinitionList[0]);
            // Deleting hole 1 renumbers the remaining hole from id 2 to id 1.
            Assert.Equal(1, vm.HoleDefinitionList.Single().hole_id);
            vm.DeleteHoleDefinition(vm.HoleDefinitionList[0]);
            // With no definitions left in it, the group becomes deletable.
            Assert.True(group.IsDeletableGroup);
            vm.DeleteGroup(group);
            Assert.Equal("なし", vm.HoleDefGroupList.Single().hole_group_name);
        }

        [Fact]
        public void StepsKeepTheirStandardsWhenStandardsAreRenumberedOrRenamed()
        {
            var vm = Settings();
            var tap = new StandardItem { std_id = 2, std_name = "M", std_enum_type = EnumStdType.TAP };
            vm.HoleStandardVM.HoleStandardItems.Add(tap);
            DefineStep step = vm.HoleDefinitionVM.HoleDefinitionList[0].hole_step[0];
            step.step_standard_type = "TAP";
            step.step_standard_id = 2;
            step.step_standard = "M";
            vm.SetStandardItemEditableStd();
            // A standard that a step uses becomes non-editable: D is unused and stays editable,
            // while M is used and becomes non-editable.
            Assert.Equal(new[] { true, false }, vm.HoleStandardVM.HoleStandardItems.Select(s => s.IsEditableStd));

            // The page renumbers ids after a delete; the step follows its standard by name.
            vm.HoleStandardVM.HoleStandardItems.RemoveAt(0);
            tap.std_id = 1;
            vm.SetHoleDefinitionStdName();
            // After D is removed and M is renumbered to 1, the step is matched again by name and
            // takes id 1.
            Assert.Equal(1, step.step_standard_id);

            // A renamed standard is found by id and type, and the step takes the new name.
            tap.std_name = "M細目";
            vm.SetHoleDefinitionStdName();
            Assert.Equal("M細目", step.step_standard);
            Assert.Equal(1, step.step_standard_id);
        }
    
        [Fact]
        public void StandardValuesComeFromTheTableRowOrTheConstant()
        {
            var table = new StandardItem { std_id = 1, std_name = "M", std_enum_type = EnumStdType.TAP, std_enum_style = EnumStdStyle.Table };
            table.std_table_val.Add(new StandardValue { val_id = 1, norm = "M6", diam = 6, diam_pre_drill = 5, pitch = 1, cwidth = 0.5 });
            table.std_table_val.Add(new StandardValue { val_id = 2, norm = "M8", diam = 8, diam_pre_drill = 6.8, pitch = 1.25, cwidth = 0.8 });
            var fix = new StandardItem { std_id = 2, std_enum_style = EnumStdStyle.FixValue, std_const_val = 1.5 };
            var rate = new StandardItem { std_id = 3, std_enum_style = EnumStdStyle.DiamRate, std_const_val = 0.1 };
            var items = new List<StandardItem> { table, fix, rate };

            // The arguments are the step, the added-chamfer flag, the standard id and the list.
            // DiamTop 8 matches the M8 row.
            StandardAssign byDiam = StandardAssign.GetHoleStandardValue(new HoleStepInfoAssign { DiamTop = 8 }, false, 1, items);
            Assert.True(byDiam.IsMatchStd);
            Assert.Equal("M8", byDiam.Norm);
            // With StepIsPredrillDiam, 5 matches M6's pre-drill diameter, so the M6 values are
            // returned.
            StandardAssign byPreDrill = StandardAssign.GetHoleStandardValue(new HoleStepInfoAssign { DiamTop = 5, StepIsPredrillDiam = true }, false, 1, items);
            Assert.Equal(6, byPreDrill.Diam);
            Assert.Equal(1, byPreDrill.Pitch);
            // No row has diameter 7.
            Assert.False(StandardAssign.GetHoleStandardValue(new HoleStepInfoAssign { DiamTop = 7 }, false, 1, items).IsMatchStd);

            // An added chamfer takes the next larger row, or the largest one.
            Assert.Equal(0.5, StandardAssign.GetHoleStandardValue(new HoleStepInfoAssign { FinishDiam = 5.5 }, true, 1, items).CWidth);
            // Finish diameter 5.5 takes M6, the next larger row; 20 is above every row, so it
            // takes M8, the largest.
            Assert.Equal(0.8, StandardAssign.GetHoleStandardValue(new HoleStepInfoAssign { FinishDiam = 20 }, true, 1, items).CWidth);

            StandardAssign fixAssign = StandardAssign.GetHoleStandardValue(new HoleStepInfoAssign { DiamTop = 7 }, false, 2, items);
            // A constant standard reports its style name and constant, whatever the diameter.
            Assert.Equal("FixValue", fixAssign.StdStyle);
            Assert.Equal(1.5, fixAssign.StdConstValue);
            // A diameter-rate standard returns its rate, 0.1, as the constant.
            Assert.Equal(0.1, StandardAssign.GetHoleStandardValue(new HoleStepInfoAssign { DiamTop = 7 }, false, 3, items).StdConstValue);
        }
    }
}
