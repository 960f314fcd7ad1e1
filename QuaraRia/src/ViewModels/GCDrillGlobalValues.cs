/*
 * Pairs the path of a hole definition file with the settings read from it; the path constructor
 * keeps empty default settings when the file yields nothing.
 */
namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 読み込んだ穴属性定義ファイルとそのパス
    /// </summary>
    public class GCDrillGlobalValues
    {
        public string SettingFilePath { get; set; } = "";
        public GCDrillExpressSettings GCSettings { get; set; } = new GCDrillExpressSettings();

        public GCDrillGlobalValues()
        {
        }

        public GCDrillGlobalValues(string filePath)
        {
            SettingFilePath = filePath;
            GCDrillExpressSettings settings = GCSettings;
            GCDrillExpressSettings.ReadSettings(filePath, ref settings);
            GCSettings = settings;
        }
    }
}
