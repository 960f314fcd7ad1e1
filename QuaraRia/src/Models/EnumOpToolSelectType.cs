/*
 * Lists the five tool selection rules; the member name itself is written at the start of
 * op_tool_select.
 */
namespace QuaraRia.Models
{
    /// <summary>
    /// 工程の工具選択方法(op_tool_selectの先頭の名前)
    /// </summary>
    public enum EnumOpToolSelectType
    {
        SAME_OP_TOOL,
        SAMEDIAM,
        PREDIAM,
        FIXDIAM,
        MAXDIAM,
    }
}
