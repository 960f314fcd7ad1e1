/*
 * Lists the four kinds of hole standard, numbered from 1, each with a Japanese display label.
 */
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴規格の種類(タブとComboBoxの並び順、1から)
    /// </summary>
    public enum EnumStdType
    {
        [Description("ドリル")] DRILL = 1,
        [Description("リーマ・ボーリング")] REAM_BORING = 2,
        [Description("タップ")] TAP = 3,
        [Description("面取り")] CHAMFER = 4,
    }
}
