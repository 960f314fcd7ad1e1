/*
 * Describes a set of identically shaped holes on one solid and one tool plane: shared shape data
 * such as step count, depth, axis and colors, plus one HoleGeometry per hole in holedatas. The
 * string fields start empty and the list starts allocated, so a new instance holds no nulls.
 */
using System.Collections.Generic;

namespace QuaraRia.Models
{
    /// <summary>
    /// 同一ソリッド・同一工具平面上の同一形状の穴グループ
    /// </summary>
    public class HoleGroup
    {
        public int groupid { get; set; }
        /// <summary>穴段数</summary>
        public int StepNum { get; set; }
        /// <summary>穴深さ(穴上面から穴底まで、正の値)</summary>
        public double Depth { get; set; }
        public bool IsThrough { get; set; }
        /// <summary>穴軸(ワールド座標、穴の開口から外向き)</summary>
        public double holeaxis_X { get; set; }
        public double holeaxis_Y { get; set; }
        public double holeaxis_Z { get; set; }
        /// <summary>穴面の色</summary>
        public int cylcolor { get; set; }
        public int sldcolor { get; set; }
        public int sldtag { get; set; }
        public string sldname { get; set; } = "";
        public long holeplane { get; set; }
        public string planename { get; set; } = "";
        public int holenum { get; set; }
        public List<HoleGeometry> holedatas { get; set; } = new List<HoleGeometry>();
    }
}
