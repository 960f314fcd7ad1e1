using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// タップの食付き形式
    /// </summary>
    public enum EnumTapLeadType
    {
        [Description("不完全ねじ部")] UnComplete = 0,
        [Description("スパイラル")] SF = 1,
        [Description("ポイント")] NSF = 2,
    }
}
