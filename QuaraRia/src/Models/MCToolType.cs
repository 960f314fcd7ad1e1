/*
 * Host tool types, with Japanese display names in Description attributes. The member name is what
 * gets stored in op_tool_type, so renaming a member changes how stored data is read.
 */
using System.ComponentModel;

namespace QuaraRia.Models
{
    /// <summary>
    /// ホストの工具タイプ(名前はop_tool_typeに保存、値はMCToolTypeJpnと同じ)
    /// </summary>
    public enum MCToolType
    {
        [Description("センタドリル")] CENTER_DRILL = 1,
        [Description("スポットドリル")] SPOT_DRILL = 2,
        [Description("ドリル")] DRILL = 3,
        [Description("右タップ")] RH_TAP = 4,
        [Description("左タップ")] LH_TAP = 5,
        [Description("リーマ")] REAMER = 6,
        [Description("ボーリングバー")] BORING_BAR = 7,
        [Description("カウンタボア")] COUNTER_BORE = 8,
        [Description("カウンタシンク")] COUNTER_SINK = 9,
        [Description("フラットエンドミル")] END_MILL_FLAT = 10,
        [Description("ボールエンドミル")] END_MILL_SPHERE = 11,
        [Description("面取りミル")] CHAMFER_MILL = 12,
        [Description("フェイスミル")] FACE_MILL = 13,
        /// <summary>
        /// Values jump from 13 to 19 and 20; casting any other int gives a value with no name.
        /// </summary>
        [Description("ブルノーズエンドミル")] END_MILL_BULL = 19,
        [Description("ねじ切りミル")] THREAD_MILL = 20,
    }
}
