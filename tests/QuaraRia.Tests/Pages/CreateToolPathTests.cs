// Toolpath creation from the list the preview saved for the open stand-in part.
using System.IO;
using System.Linq;
using Mastercam.Database;
using Mastercam.IO;
using Mastercam.Tables;
using Newtonsoft.Json;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.ExternCppAPI;
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    /// <summary>
    /// The tests share one host, so they run serially with the other "Host" tests.
    /// </summary>
    [Collection("Host")]
    public class CreateToolPathTests
    {
        /// <summary>
        /// This writes a part with tool plane 3, named TOP, opens it and returns its path, so the
        /// operations below can refer to plane 3.
        /// </summary>
        private static string OpenPart(string name)
        {
            var part = new Part();
            part.Planes.Add(new ToolPlane { Id = 3, Name = "TOP" });
            string partFile = TestHost.WritePart(name, part);
            Assert.True(FileManager.Open(partFile));
            return partFile;
        }

        /// <summary>
        /// Each operation carries one geometry with one face and a start point (x, 5, 10) on plane
        /// 3.
        /// </summary>
        private static TpOperationAssign Operation(string lib, int opId, int toolNum, int face, double x) => new TpOperationAssign
        {
            CycleMcamOp = lib, CycleMcamGp = "DRILL", OpId = opId, HolePlane = 3,
            UseTool = new TpUseToolInfoViewModel { ToolNum = toolNum, ToolName = "T" + toolNum },
            StepGeometry = { new TpOpGeometry { FaceList = { face }, StepTop_X = x, StepTop_Y = 5, StepTop_Z = 10 } }
        };

        [Fact]
        public void SavedOperationsAreAddedInOrderAndKeptWithThePart()
        {
            string lib = TestHost.Folder + "pages_drill.mcam";
            var library = new OperationLibrary();
            // The library lists op 7 and then op 8.
            library.Operations.Add(new LibraryOperation { OpId = 7, GroupId = 1, GroupName = "DRILL", ToolType = (int)MCToolType.DRILL });
            library.Operations.Add(new LibraryOperation { OpId = 8, GroupId = 1, GroupName = "DRILL", ToolType = (int)MCToolType.DRILL });
            File.WriteAllText(lib, JsonConvert.SerializeObject(library));
            string partFile = OpenPart("pages_toolpath");
            var list = new TpOperationList();
            // The list is saved out of order: OpId 2 with tool 4, then OpId 1 with tool 1.
            list.OperationList.Add(Operation(lib, 2, 4, 12, 20));
            list.OperationList.Add(Operation(lib, 1, 1, 11, 10));
            // The list is written where the preview saves it, which is where
            // CreateToolPathfromJson reads from.
            GCDrillExportJson.ExpJsonGeneric(GCDrillExpressGetFilePath.JsonTpOperationPath(), list);

            GCDrillExternCppAPI.CreateToolPathfromJson();
            GCDrillExternCppAPI.OpenCreatedToolPathFile();

            // The part stays current and unmodified, so the new operations were saved to the file.
            Assert.Equal(partFile, FileManager.CurrentFileName);
            Assert.False(FileManager.IsDatabaseChanged);
            PartOperation[] ops = Part.Load(partFile).Operations.ToArray();
            // OpId works as a 1-based index into the library: OpId 2 maps to op 8 and OpId 1 to op
            // 7. The saved list order is kept.
            Assert.Equal(new[] { 8, 7 }, ops.Select(o => o.OpLibraryOpId));
            Assert.Equal(new[] { 4, 1 }, ops.Select(o => o.ToolNumber));
            Assert.Equal(new[] { 12, 11 }, ops.SelectMany(o => o.Faces));
            Assert.Equal(new[] { 20.0, 10 }, ops.SelectMany(o => o.Points).Select(p => p.X));
            Assert.All(ops, o => Assert.Equal(3, o.PlaneId));

            // A second finish without a new preview adds nothing.
            GCDrillExternCppAPI.CreateToolPathfromJson();
            GCDrillExternCppAPI.OpenCreatedToolPathFile();
            // The count stays at 2.
            Assert.Equal(2, Part.Load(partFile).Operations.Count);
        }

        [Fact]
        public void NoSavedListAddsNothing()
        {
            OpenPart("pages_nolist");
            // Deleting the saved list means CreateToolPathfromJson has nothing to read.
            File.Delete(GCDrillExpressGetFilePath.JsonTpOperationPath());

            GCDrillExternCppAPI.CreateToolPathfromJson();

            Assert.Empty(FileManager.CurrentPart.Operations);
        }
    }
}
