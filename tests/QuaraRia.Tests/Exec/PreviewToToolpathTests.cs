// From the toolpath preview to the file the finish button reads: the list the preview page saves
// reads back whole, every field through JSON.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.Models;
    using QuaraRia.ViewModels;

    [Collection("Host")]
    public class PreviewToToolpathTests
    {
        [Fact]
        public void TheSavedPreviewListReadsBackWhole()
        {
            DrillExpressSettingsViewModel settings = ExecPart.Settings();
            ExecPart.OpenPart();
            DrillExpressExecOperationsViewModel vm = ExecPart.Assign(settings);
            ObservableCollection<OpToolSearch> results = ExecPart.SearchTools(settings, vm);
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
        }
    }
}
