/*
 * Lists the ways a hole standard can give its values, each with a Japanese display label.
 */
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴規格の形式(名前はstd_styleに保存)
    /// </summary>
    public enum EnumStdStyle
    {
        [Description("なし")] None = 0,
        [Description("テーブル")] Table = 1,
        [Description("固定値")] FixValue = 2,
        [Description("穴直径比率")] DiamRate = 3,
    }
}
