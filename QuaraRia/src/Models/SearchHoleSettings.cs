namespace QuaraRia.Models
{
    /// <summary>
    /// 穴検索設定(穴解析で使う)
    /// </summary>
    public class SearchHoleSettings
    {
        /// <summary>
        /// 同軸・連続・同一形状の判定許容値(長さmm、角度は度)
        /// </summary>
        public double tolerance { get; set; } = 0.001;
    }
}
