// From the toolpath preview to the toolpaths in the part: the list the preview page saves is the
// one the finish button reads back, every field through JSON.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Mastercam.Database;
using Mastercam.IO;
using Newtonsoft.Json;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.ExternCppAPI;
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    [Collection("Host")]
    public class PreviewToToolpathTests
    {
        [Fact]
        public void TheSavedPreviewListReadsBackWholeAndBecomesThePartsOperations()
        {
            DrillExpressSettingsViewModel settings = ExecPart.Settings();
            ExecPart.OpenPart();
            DrillExpressExecOperationsViewModel vm = ExecPart.Assign(settings);
            var results = new ObservableCollection<OpToolSearch>();
            foreach (HoleGroupAssignViewModel group in ExecPart.Groups(vm).Where(g => g.IsHlGrpTpCreateChecked == true))
                foreach (OpToolSearch result in CreateTpOperationModel.SearchOpToolfromToolLibraryEachHoleGroup(ExecPart.ToolLibPath, settings, group))
                    results.Add(result);
            var logs = new List<LogString>();
            var errors = new List<TpOpAssignError>();
            CreateTpOperationModel.SetSelectTooltoHoleGroup(settings.GCDrillGVal.GCSettings.op_library_folder, vm.HoleGrp_AssignTree, results, ref logs, out TpOperationList ops, ref errors);
            settings.PathSortVM.ReadSettings();
            TpOperationList sorted = CreateTpOperationModel.SortTpOperationList(settings, ops);
            // As the preview page saves it.
            string path = GCDrillExpressGetFilePath.JsonTpOperationPath();
            GCDrillExportJson.ExpJsonGeneric(path, sorted);

            var read = new TpOperationList();
            Assert.True(GCDrillImportJson.ImpJsonGeneric(path, ref read));
            Assert.Equal(JsonConvert.SerializeObject(sorted), JsonConvert.SerializeObject(read));

            string partFile = FileManager.CurrentFileName;
            GCDrillExternCppAPI.CreateToolPathfromJson();
            GCDrillExternCppAPI.OpenCreatedToolPathFile();

            PartOperation[] created = Part.Load(partFile).Operations.ToArray();
            Assert.Equal(sorted.OperationList.Select(o => o.UseTool.ToolNum), created.Select(o => o.ToolNumber));
            Assert.Equal(sorted.OperationList.Select(o => string.Join(",", o.StepGeometry.SelectMany(g => g.FaceList))), created.Select(o => string.Join(",", o.Faces)));
            Assert.All(created, o => Assert.Equal(ExecPart.LibPath, o.OpLibraryFile));
        }
    }
}
