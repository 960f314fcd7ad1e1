/*
 * Wraps the hole analysis result; the group list starts empty rather than null.
 */
using System.Collections.Generic;

namespace QuaraRia.Models
{
    /// <summary>
    /// 穴解析結果:穴グループリスト
    /// </summary>
    public class HoleGroupList
    {
        public List<HoleGroup> HoleGroups { get; set; } = new List<HoleGroup>();
    }
}
