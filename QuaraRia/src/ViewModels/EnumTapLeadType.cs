/*
 * Lists the three ways to derive a tap's lead, stored as 0 to 2, with display labels.
 */
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// タップのリードの求め方(std_int_para1): 0 ピッチ×比率、1 工具のリード、2 ピッチ×工具のリード
    /// </summary>
    public enum EnumTapLeadType
    {
        [Description("ピッチ×比率")] UnComplete = 0,
        [Description("工具のリード")] SF = 1,
        [Description("ピッチ×工具のリード")] NSF = 2,
    }
}
