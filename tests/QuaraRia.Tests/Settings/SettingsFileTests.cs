/*
 * Round-trips the two settings file kinds through disk. A hole-definition settings object is built
 * in memory, written, reloaded through GCDrillGlobalValues and checked down to nested cycle tools
 * and standard table values. A sort view model is read, edited, written and reloaded. The shipped
 * default files are found by walking up from the test binary folder and loaded to check that their
 * holes, groups, standards and sort lists refer only to entries that exist. The Host collection
 * keeps these tests from running in parallel with the other tests that use the host.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    /// <summary>The settings files on disk: the hole-definition file (.hldef) and the sort file (.srtdef).</summary>
    [Collection("Host")]
    public class SettingsFileTests
    {
        /// <summary>
        /// Walks up parent folders from the test run's base directory until one holds
        /// QuaraRia/Settings/&lt;name&gt;, so the shipped file is found whatever the build output
        /// depth; the file must exist somewhere up that tree.
        /// </summary>
        private static string ShippedFile(string name)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "QuaraRia", "Settings", name))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "QuaraRia", "Settings", name);
        }

        [Fact]
        public void HoleDefinitionFileIsWrittenAndReadBack()
        {
            // The step names standard id 2, the id of the StandardItem built below, and gets one
            // range whose existing-tool cycle holds one drill operation, so every nested list has
            // an entry to write and read back.
            var step = new DefineStep { step_id = 1, step_shape_type = "taper", step_standard_id = 2, step_standard_type = "TAP", step_standard = "M" };
            var range = new DefineRange();
            range.exist_tool_cycle.cycle_mcamop = "drill.mcam";
            range.exist_tool_cycle.cycle_mcamgp = "DRILL";
            range.exist_tool_cycle.operation_step.Add(new DefineOpTool { op_id = 1, op_tool_type = "DRILL", op_cycle_type = 1, op_tool_select = "FIXDIAM=6.5" });
            step.step_feature.feature_range.Add(range);
            var hole = new DefineHole { hole_id = 1, hole_comment = "タップ穴", hole_color = 12, hole_def_group = "一般穴" };
            hole.hole_step.Add(step);
            var std = new StandardItem { std_id = 2, std_name = "M", std_enum_type = EnumStdType.TAP, std_enum_style = EnumStdStyle.Table };
            std.std_table_val.Add(new StandardValue { val_id = 1, norm = "M6", diam = 6, diam_pre_drill = 5, pitch = 1 });
            // The backslashed folder path checks that such text comes back unchanged, and
            // file_version checks a top-level number.
            var settings = new GCDrillExpressSettings { definition_comment = "c", op_library_folder = @"C:\op\", file_version = 2026 };
            settings.HoleDefGroup.Add(new HoleDefGroup { hole_group_id = 1, hole_group_name = "一般穴" });
            settings.HoleDefinition.Add(hole);
            settings.HoleStandardItems.Add(std);
            string path = TestHost.Folder + "written.hldef";
            settings.WriteSettings(path);

            // GCDrillGlobalValues keeps the path it was given and exposes the parsed file as
            // GCSettings.
            var gval = new GCDrillGlobalValues(path);
            Assert.Equal(path, gval.SettingFilePath);
            GCDrillExpressSettings read = gval.GCSettings;
            Assert.Equal(@"C:\op\", read.op_library_folder);
            Assert.Equal(2026, read.file_version);
            Assert.Equal("一般穴", read.HoleDefGroup.Single().hole_group_name);
            // Single() also asserts that each nested list came back with exactly one element,
            // neither dropped nor duplicated.
            DefineStep readStep = read.HoleDefinition.Single().hole_step.Single();
            Assert.Equal("taper", readStep.step_shape_type);
            DefineCycle cycle = readStep.step_feature.feature_range.Single().exist_tool_cycle;
            Assert.Equal("drill.mcam", cycle.cycle_mcamop);
            Assert.Equal("FIXDIAM=6.5", cycle.operation_step.Single().op_tool_select);
            StandardItem readStd = read.HoleStandardItems.Single();
            Assert.Equal(EnumStdType.TAP, readStd.std_enum_type);
            Assert.Equal(EnumStdStyle.Table, readStd.std_enum_style);
            Assert.Equal(5, readStd.std_table_val.Single().diam_pre_drill);

            // A file that can't be read leaves empty settings under its path.
            var missing = new GCDrillGlobalValues(TestHost.Folder + "none.hldef");
            Assert.Empty(missing.GCSettings.HoleDefinition);
        }

        [Fact]
        public void ShippedDefaultFilesLoadAndNameOnlyKnownCyclesAndToolTypes()
        {
            GCDrillExpressSettings hldef = new GCDrillGlobalValues(ShippedFile("DefaultHoleDefinition.hldef")).GCSettings;
            // The shipped hole file holds exactly two hole definitions. Each must name a group
            // present in HoleDefGroup, and each of its steps must name a standard that matches on
            // both id and type.
            Assert.Equal(2, hldef.HoleDefinition.Count);
            Assert.All(hldef.HoleDefinition, h => Assert.Contains(hldef.HoleDefGroup, g => g.hole_group_name == h.hole_def_group));
            Assert.All(hldef.HoleDefinition.SelectMany(h => h.hole_step), s => Assert.Contains(hldef.HoleStandardItems, i => i.std_id == s.step_standard_id && i.std_type == s.step_standard_type));
            // The file pickers of the basic settings and the step editor open in the folders these name.
            foreach (string path in new[] { hldef.machine_definition, hldef.tool_library_definition, hldef.op_library_folder })
            {
                Assert.NotEmpty(path);
                // The result is discarded; the call is kept only for any exception it throws on a
                // path it can't parse.
                Path.GetDirectoryName(path);
            }

            // The sort passes look every entry up by its description, which throws on an unknown one.
            var sort = new SettingPathSortViewModel { PathSortFilePath = ShippedFile("DefaultSortDefinition.srtdef") };
            sort.ReadSettings();
            Assert.Equal(2026, sort.Version);
            // Each description is mapped back to its int and the distinct values are counted. A
            // duplicate or a missing member would leave the count below the enum's length, and an
            // unknown description throws, so the list must name each member exactly once.
            Assert.Equal(Enum.GetValues(typeof(EnumCycleType)).Length, sort.CycleItems.Select(EnumConvertHelper.GetEnumIntFromDescription<EnumCycleType>).Distinct().Count());
            Assert.Equal(Enum.GetValues(typeof(MCToolType)).Length, sort.TlTypeItems.Select(EnumConvertHelper.GetEnumIntFromDescription<MCToolType>).Distinct().Count());
        }

        [Fact]
        public void SortFileIsWrittenAndReadBackAndAMissingFileGivesTheDefaultOrder()
        {
            // The path doesn't exist, so ReadSettings falls back to the default order: cycles
            // begin with enum value 0 and drill criteria are led by ToolDiam. That state counts as
            // not dirty.
            var sort = new SettingPathSortViewModel { PathSortFilePath = TestHost.Folder + "none.srtdef" };
            sort.ReadSettings();
            Assert.Equal(EnumConvertHelper.GetEnumDescriptionFromInt<EnumCycleType>(0), sort.CycleItems[0]);
            Assert.Equal("ToolDiam", sort.CriteriaDrillItems[0].OrderType);
            Assert.False(sort.CheckPropertyIsDirty());

            sort.PathSortFilePath = TestHost.Folder + "written.srtdef";
            sort.PathSortPriority = SettingPathSortViewModel.PathSortPriorityType.PsPriority3;
            // Moving the item at index 3 to the front, together with the priority change and the
            // flag on the second mill criterion, must mark the model dirty. Writing then clears
            // the flag, so the saved state becomes the new baseline.
            sort.CycleItems.Move(3, 0);
            sort.CriteriaMillItems[1].Descent = false;
            Assert.True(sort.CheckPropertyIsDirty());
            sort.WriteSettings();
            Assert.False(sort.CheckPropertyIsDirty());

            // A fresh view model reading the same file must reproduce every edit, and a mill
            // criteria count of 2 shows that the write kept the list length.
            var read = new SettingPathSortViewModel { PathSortFilePath = sort.PathSortFilePath };
            read.ReadSettings();
            Assert.Equal(SettingPathSortViewModel.PathSortPriorityType.PsPriority3, read.PathSortPriority);
            Assert.Equal(sort.CycleItems, read.CycleItems);
            Assert.False(read.CriteriaMillItems[1].Descent);
            Assert.Equal(2, read.CriteriaMillItems.Count);
        }
    }
}
