namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 設定一式(アプリ設定、穴属性定義、並び替え定義)
    /// </summary>
    public class DrillExpressSettingsViewModel
    {
        public GCDrillExpressConfig GCDrillConfig { get; set; } = new GCDrillExpressConfig();
    }
}
