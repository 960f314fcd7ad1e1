/*
 * Reads an operation library file through the host API: a count call first, then one info call per
 * index. The results are grouped by GroupId in order of first appearance. It also checks the
 * library's file version against the host version name, and shows that a missing file gives a
 * count of 0 and version 0.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mastercam.IO;
using QuaraRia.ExternCppAPI;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    /// <summary>Operation libraries read through the host stand-in, as the step editor and the update check read them.</summary>
    [Collection("Host")]
    public class OpLibraryTests
    {
        [Fact]
        public void ToolpathsAreReadInOrderAndGroupLikeSearchOperationLibrary()
        {
            // The file has three toolpaths in two groups: ops 7 and 9 in group 2, and op 8 in
            // group 5.
            string path = TestHost.Folder + "lib.mcam-operations";
            File.WriteAllText(path, @"{ ""FileVersion"": 2026, ""Operations"": [
                { ""OpId"": 7, ""GroupId"": 2, ""GroupName"": ""SPOT+DRILL"", ""ToolType"": 2, ""CycleType"": 0 },
                { ""OpId"": 8, ""GroupId"": 5, ""GroupName"": ""TAP"", ""ToolType"": 4, ""CycleType"": 3 },
                { ""OpId"": 9, ""GroupId"": 2, ""GroupName"": ""SPOT+DRILL"", ""ToolType"": 3, ""CycleType"": 1 } ] }");

            // Count first, then each index, grouped by GroupId in order of first appearance.
            GCDrillExternCppAPI.GetOpLibraryTpCount(path, out int count);
            // The count call loads the file that the per-index calls read, so it must come first.
            var groups = new List<OpLibGroupInfoViewModel>();
            for (int i = 0; i < count; i++)
            {
                var info = new OpLibInfo();
                GCDrillExternCppAPI.GetOpLibraryTpInfomation(i, info);
                OpLibGroupInfoViewModel group = groups.FirstOrDefault(g => g.OpLibGroupId == info.GroupId);
                if (group == null)
                {
                    group = new OpLibGroupInfoViewModel { OpLibGroupId = info.GroupId, OpLibGroupName = info.GroupName };
                    groups.Add(group);
                }
                // Op 7 then op 9 join the group-2 entry, and op 8 opens the group-5 entry.
                group.OpLibTpList.Add(new DefineOpTool(info));
            }
            Assert.Equal(3, count);
            Assert.Equal(new[] { "SPOT+DRILL", "TAP" }, groups.Select(g => g.OpLibGroupName));
            // Across these assertions, tool type 2 maps to SPOT_DRILL, 3 to DRILL and 4 to RH_TAP.
            Assert.Equal(new[] { "SPOT_DRILL", "DRILL" }, groups[0].OpLibTpList.Select(t => t.op_tool_type));
            Assert.Equal(new[] { 0, 1 }, groups[0].OpLibTpList.Select(t => t.op_cycle_type));
            Assert.Equal("RH_TAP", groups[1].OpLibTpList.Single().op_tool_type);

            // The update check compares the file's version with the host's major version.
            Assert.Equal(2026, FileManager.MastercamFileVersion(path));
            Assert.StartsWith("2026.", FileManager.MastercamExeVersionName());

            // A missing file gives a count of 0 rather than an error.
            GCDrillExternCppAPI.GetOpLibraryTpCount(TestHost.Folder + "none.mcam", out count);
            Assert.Equal(0, count);
            Assert.Equal(0, FileManager.MastercamFileVersion(TestHost.Folder + "none.mcam"));
        }
    }
}
