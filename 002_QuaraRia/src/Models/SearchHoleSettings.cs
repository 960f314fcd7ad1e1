namespace QuaraRia.Models
{
    /// <summary>
    /// 穴検索設定(穴解析で使う)
    /// </summary>
    public class SearchHoleSettings
    {
    }
}
