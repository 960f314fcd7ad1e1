// A part for the assignment and toolpath jobs: four hole groups on one solid, the hole
// definitions that meet them, and the operation and tool libraries they use.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Mastercam.Database;
using Mastercam.Database.Types;
using Mastercam.Geometry;
using Mastercam.IO;
using Mastercam.Math;
using Mastercam.Tables;
using Newtonsoft.Json;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    internal static class ExecPart
    {
        /// <summary>The log folder by its forward-slash name, which Mono's IOMAP opens files in.</summary>
        static ExecPart() => Directory.CreateDirectory(Path.GetDirectoryName(GCDrillExpressGetFilePath.GetLogFilePath().Replace('\\', '/')));

        public static string LibPath => TestHost.Folder + "exec.mcam";
        public static string ToolLibPath => TestHost.Folder + "exec.tooldb";

        private static SolidFace F(int id, FaceKind kind, double x, double z, double r1, double r2, double start, double end, int color = 7) =>
            new SolidFace { Id = id, Kind = kind, Origin = new Point3D(x, 10, z), Axis = new Point3D(0, 0, 1), Radius1 = r1, Radius2 = r2, Start = start, End = end, Color = color };

        /// <summary>
        /// Block Z 0..10 with, from the top: two through counterbores (colour 30), a blind drill
        /// with a 118 degree tip, a three-step through hole and a chamfered through hole; a plate
        /// with one more counterbore at the same place.
        /// </summary>
        public static void OpenPart()
        {
            double tip = 2.5 / Math.Tan(59 * Math.PI / 180);
            var part = new Part();
            part.Solids.Add(new Solid
            {
                Tag = 5, Name = "BODY", Color = 7, Faces =
                {
                    F(1, FaceKind.Cylinder, 10, 10, 5, 5, -4, 0, 30), F(2, FaceKind.Plane, 10, 6, 3, 5, 0, 0, 30), F(3, FaceKind.Cylinder, 10, 0, 3, 3, 0, 6, 30),
                    F(4, FaceKind.Cylinder, 30, 10, 5, 5, -4, 0, 30), F(5, FaceKind.Plane, 30, 6, 3, 5, 0, 0, 30), F(6, FaceKind.Cylinder, 30, 0, 3, 3, 0, 6, 30),
                    F(7, FaceKind.Cylinder, 50, 10, 2.5, 2.5, -8, 0), F(8, FaceKind.Cone, 50, 10, 0, 2.5, -8 - tip, -8),
                    F(9, FaceKind.Cylinder, 70, 10, 6, 6, -2, 0), F(10, FaceKind.Plane, 70, 8, 4, 6, 0, 0), F(11, FaceKind.Cylinder, 70, 10, 4, 4, -5, -2),
                    F(12, FaceKind.Plane, 70, 5, 2, 4, 0, 0), F(13, FaceKind.Cylinder, 70, 10, 2, 2, -10, -5),
                    F(14, FaceKind.Cone, 90, 10, 3, 4, -1, 0), F(15, FaceKind.Cylinder, 90, 10, 3, 3, -10, -1)
                }
            });
            part.Solids.Add(new Solid
            {
                Tag = 6, Name = "PLATE", Color = 7, Faces =
                {
                    F(21, FaceKind.Cylinder, 10, 10, 5, 5, -4, 0, 30), F(22, FaceKind.Plane, 10, 6, 3, 5, 0, 0, 30), F(23, FaceKind.Cylinder, 10, 0, 3, 3, 0, 6, 30)
                }
            });
            part.Planes.Add(new ToolPlane { Id = 1, Name = "TOP", Origin = new Point3D(0, 0, 10) });
            part.Planes.Add(new ToolPlane { Id = 4, Name = "BOTTOM", YAxis = new Point3D(0, -1, 0), ZAxis = new Point3D(0, 0, -1) });
            Assert.True(FileManager.Open(TestHost.WritePart("execpart", part)));
        }

        /// <summary>Writes the operation library: groups of operations "name:TOOL_TYPE,..."; cycle 0.</summary>
        private static void WriteOpLibrary(params string[] groups)
        {
            var lib = new OperationLibrary { FileVersion = 2026 };
            for (int g = 0; g < groups.Length; g++)
            {
                string[] parts = groups[g].Split(':');
                foreach (string type in parts[1].Split(','))
                    lib.Operations.Add(new LibraryOperation { OpId = lib.Operations.Count + 1, GroupId = g + 1, GroupName = parts[0], ToolType = (int)Enum.Parse(typeof(MCToolType), type) });
            }
            File.WriteAllText(LibPath, JsonConvert.SerializeObject(lib));
        }

        private static ToolRecord Tool(int number, string type, double diam) =>
            new ToolRecord { Number = number, Name = type + " " + diam, Type = type, Diameter = diam, TipAngle = 118, Length = 30 };

        /// <summary>
        /// Definitions: counterbore by colour (and a second one), the drill with one candidate whose
        /// own 5 mm drill is missing (a 4.5 mm one stands in), two three-step ones whose first step
        /// has a tap the library lacks; none for the chamfered hole. Settings carry the libraries.
        /// </summary>
        public static DrillExpressSettingsViewModel Settings()
        {
            WriteOpLibrary("CBORE:COUNTER_BORE", "DRILL6:SPOT_DRILL,DRILL", "DRILL5:DRILL", "DRILL45:DRILL", "TAP:RH_TAP");
            File.WriteAllText(ToolLibPath, JsonConvert.SerializeObject(new ToolLibrary
            {
                Tools = { Tool(1, "COUNTER_BORE", 10), Tool(2, "SPOT_DRILL", 8), Tool(3, "DRILL", 6), Tool(4, "DRILL", 4.5) }
            }));
            var settings = new DrillExpressSettingsViewModel();
            GCDrillExpressSettings s = settings.GCDrillGVal.GCSettings;
            s.op_library_folder = TestHost.Folder;
            s.tool_library_definition = ToolLibPath;
            s.HoleDefinition.Add(Hole("CB-A", 30, Step(Cycle("CBORE", "COUNTER_BORE|SAMEDIAM")), Step(Cycle("DRILL6", "SPOT_DRILL|DIAM=8", "DRILL|SAMEDIAM"))));
            s.HoleDefinition.Add(Hole("CB-B", 40, Step(), Step()));
            s.HoleDefinition.Add(Hole("DR", 50, Step(Cycle("DRILL5", "DRILL|SAMEDIAM"), Cycle("DRILL45", "DRILL|DIAM=4.5"))));
            s.HoleDefinition.Add(Hole("S3-A", 60, Step(Cycle("TAP", "RH_TAP|SAMEDIAM")), Step(), Step()));
            s.HoleDefinition.Add(Hole("S3-B", 70, Step(), Step(), Step()));
            return settings;
        }

        private static DefineHole Hole(string comment, int color, params DefineStep[] steps)
        {
            var hole = new DefineHole { hole_comment = comment, hole_name = comment + " %step1.diam%", hole_color = color };
            foreach (DefineStep step in steps) hole.hole_step.Add(step);
            return hole;
        }

        private static DefineStep Step(DefineCycle exist = null, DefineCycle noExist = null)
        {
            var range = new DefineRange();
            if (exist != null) range.exist_tool_cycle = exist;
            if (noExist != null) range.no_exist_tool_cycle = noExist;
            var step = new DefineStep();
            step.step_feature.feature_range.Add(range);
            return step;
        }

        /// <summary>A cycle of the library's group, stamped with the library's time; ops "TYPE|select".</summary>
        private static DefineCycle Cycle(string group, params string[] ops)
        {
            var cycle = new DefineCycle { cycle_mcamop = "exec.mcam", cycle_mcamgp = group, McamOpLastModified = File.GetLastWriteTime(LibPath) };
            foreach (string op in ops)
                cycle.operation_step.Add(new DefineOpTool { op_id = cycle.operation_step.Count + 1, op_tool_type = op.Split('|')[0], op_tool_select = op.Split('|')[1] });
            cycle.operation_num = cycle.operation_step.Count;
            return cycle;
        }

        /// <summary>Analyses the open part and assigns the definitions, as the assignment page does.</summary>
        public static DrillExpressExecOperationsViewModel Assign(DrillExpressSettingsViewModel settings)
        {
            var groups = new HoleGroupList();
            var planes = new ToolPlaneList();
            AnalysisHoleGroupsModel.AnalyzeCylinderModelAndToolPlane(settings.GCDrillConfig.SearchHoleSettings, ref groups, ref planes);
            var execVM = new DrillExpressExecOperationsViewModel { TlPlaneList = planes };
            HoleAssignOperationModel.AssignOperationModel(settings, groups, planes, ref execVM);
            execVM.SortHoleGroupAssign();
            return execVM;
        }

        /// <summary>As the assignment page does: searches the tool library for every checked group.</summary>
        public static ObservableCollection<OpToolSearch> SearchTools(DrillExpressSettingsViewModel settings, DrillExpressExecOperationsViewModel execVM)
        {
            var results = new ObservableCollection<OpToolSearch>();
            foreach (HoleGroupAssignViewModel group in Groups(execVM).Where(g => g.IsHlGrpTpCreateChecked == true))
                foreach (OpToolSearch result in CreateTpOperationModel.SearchOpToolfromToolLibraryEachHoleGroup(ToolLibPath, settings, group))
                    results.Add(result);
            return results;
        }

        public static HoleGroupAssignViewModel[] Groups(DrillExpressExecOperationsViewModel execVM) =>
            execVM.HoleGrp_AssignTree.SelectMany(s => s.SldPlaneList).SelectMany(p => p.PlaneHoleList).ToArray();
    }
}
