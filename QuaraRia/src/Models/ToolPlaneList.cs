/*
 * Wraps the tool planes found by hole analysis; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace QuaraRia.Models
{
    /// <summary>
    /// 穴解析結果:部品の工具平面リスト
    /// </summary>
    public class ToolPlaneList
    {
        public List<ToolPlaneInfo> ToolPlanes { get; set; } = new List<ToolPlaneInfo>();
    }
}
