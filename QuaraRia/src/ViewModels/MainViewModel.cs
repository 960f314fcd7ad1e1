namespace QuaraRia.ViewModels
{
    /// <summary>
    /// メイン画面のデータコンテキスト
    /// </summary>
    public class MainViewModel
    {
    }
}
