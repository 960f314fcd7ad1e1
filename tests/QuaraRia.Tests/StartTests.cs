/*
 * Checks what start-up needs: resource strings come back as results with a success flag and error
 * text, the app config is created with defaults when absent and round-trips through the JSON
 * exporter, and the per-part temp file paths follow the open part's name.
 */
using System.IO;
using Mastercam.IO;
using QuaraRia.Models;
using QuaraRia.Services;
using QuaraRia.ViewModels;
using Xunit;

namespace QuaraRia.Tests
{
    /// <summary>What the add-in's start rests on: resources, the app config and the per-part paths.</summary>
    [Collection("Host")]
    public class StartTests
    {
        /// <summary>
        /// An unknown key doesn't throw. It gives an unsuccessful result whose error text names the
        /// key.
        /// </summary>
        [Fact]
        public void ResourceReaderReturnsKnownKeysAndReportsUnknownOnes()
        {
            var title = ResourceReaderService.GetString("Title");
            Assert.True(title.IsSuccess);
            Assert.False(string.IsNullOrEmpty(title.Value));

            var missing = ResourceReaderService.GetString("NoSuchKey");
            Assert.False(missing.IsSuccess);
            Assert.Contains("NoSuchKey", missing.Error);
        }

        [Fact]
        public void ConfigFileIsCreatedWithDefaultsAndReadBack()
        {
            // Mono maps the backslashes of the config path when opening files but not in folder
            // and existence checks, so the mapped folder is made here and checked by its mapped name.
            Directory.CreateDirectory("C:/Users/Public/Documents/Shared Mastercam 2026/Genetec/GCDrillExpress");
            // The second call recreates the deleted file, so the path getter itself writes a
            // default config when none exists, and the existence check covers that.
            string path = GCDrillExpressGetFilePath.GetConfigFailePath();
            File.Delete(path.Replace('\\', '/'));
            path = GCDrillExpressGetFilePath.GetConfigFailePath();
            Assert.True(File.Exists(path.Replace('\\', '/')));

            // The defaults point HoleDefinition at DefaultHoleDefinition.hldef and leave dark mode
            // off.
            var config = new GCDrillExpressConfig(path);
            Assert.EndsWith("DefaultHoleDefinition.hldef", config.HoleDefinition);
            Assert.False(config.IsDarkMode);

            config.IsDarkMode = true;
            config.BackupSourceDir = "backup";
            // The config is saved through the generic JSON exporter and read back through the
            // constructor. The file is deleted at the end so the next run starts from defaults
            // again.
            GCDrillExportJson.ExpJsonGeneric(path, config);
            var read = new GCDrillExpressConfig(path);
            Assert.True(read.IsDarkMode);
            Assert.Equal("backup", read.BackupSourceDir);
            File.Delete(path.Replace('\\', '/'));
        }

        [Fact]
        public void PerPartPathsFollowTheOpenPartAndAreEmptyWithoutOne()
        {
            // The part is saved and opened so the name helpers have a file name to work from: for
            // example, Bracket gives <temp>Bracket_Assign.json.
            string part = TestHost.WritePart("Bracket", new Mastercam.Database.Part());
            Assert.True(FileManager.Open(part));
            string temp = GCDrillExpressGetFilePath.GetTempPath();
            Assert.Equal("Bracket", GCDrillExpressGetFilePath.GetMcamFileName());
            Assert.Equal(temp + "Bracket_Assign.json", GCDrillExpressGetFilePath.JsonHoleGroupAssignPath());
            Assert.Equal(temp + "Bracket_TpOperation.json", GCDrillExpressGetFilePath.JsonTpOperationPath());

            // After New there is no part name, so the tool-path and tool-plane paths are empty.
            // The analysis path still forms around an empty name, as <temp>_Analyze.json.
            FileManager.New();
            Assert.Equal(string.Empty, GCDrillExpressGetFilePath.JsonTpOperationPath());
            Assert.Equal(string.Empty, GCDrillExpressGetFilePath.JsonToolPlaneInfoPath());
            Assert.Equal(temp + "_Analyze.json", GCDrillExpressGetFilePath.JsonHoleGroupFilePath());
        }
    }
}
