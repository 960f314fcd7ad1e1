/*
 * Holds the application settings that are saved as JSON: the hole and sort definition file paths,
 * the theme, the backup folders and the hole search settings. A copy is made by a JSON round trip.
 * The file constructor starts from the defaults and overwrites them member by member with whatever
 * the file yields.
 */
using Newtonsoft.Json;
using QuaraRia.Models;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// アプリ設定(3DDrillExpressConfig.json)
    /// </summary>
    public class GCDrillExpressConfig
    {
        /// <summary>
        /// 穴属性定義ファイル(*.hldef)のパス
        /// </summary>
        public string HoleDefinition { get; set; } = GCDrillExpressGetFilePath.JsonHoleDefinitionPath("DefaultHoleDefinition.hldef");
        /// <summary>
        /// 並び替え定義ファイル(*.srtdef)のパス
        /// </summary>
        public string SortDefinition { get; set; } = GCDrillExpressGetFilePath.JsonHoleDefinitionPath("DefaultSortDefinition.srtdef");
        public bool IsDarkMode { get; set; }
        public string BackupSourceDir { get; set; } = "";
        public string BackupDestinationDir { get; set; } = "";
        /// <summary>
        /// 穴検索設定
        /// </summary>
        public SearchHoleSettings SearchHoleSettings { get; set; } = new SearchHoleSettings();
        public GCDrillExpressConfig()
        {
        }

        /// <summary>
        /// Deep copy through JSON.
        /// </summary>
        public static GCDrillExpressConfig Copy(GCDrillExpressConfig src)
        {
            // Members that JSON skips, or that lack a public setter, would not survive the round
            // trip; a null src serializes to null and yields null.
            return JsonConvert.DeserializeObject<GCDrillExpressConfig>(JsonConvert.SerializeObject(src));
        }

        /// <summary>
        /// Loads the file; members it lacks, or a file that can't be read, keep the defaults.
        /// </summary>
        public GCDrillExpressConfig(string filePath)
        {
            // loaded starts as this, so the test loaded != this rejects an import that returned
            // without replacing it. Members are copied only from a new object.
            GCDrillExpressConfig loaded = this;
            if (GCDrillImportJson.ImpJsonGeneric(filePath, ref loaded) && loaded != null && loaded != this)
            {
                HoleDefinition = loaded.HoleDefinition;
                SortDefinition = loaded.SortDefinition;
                IsDarkMode = loaded.IsDarkMode;
                BackupSourceDir = loaded.BackupSourceDir;
                BackupDestinationDir = loaded.BackupDestinationDir;
                // An explicit null in the file leaves loaded's member null, and this fallback
                // keeps this one non-null.
                SearchHoleSettings = loaded.SearchHoleSettings ?? new SearchHoleSettings();
            }
        }
    }
}
