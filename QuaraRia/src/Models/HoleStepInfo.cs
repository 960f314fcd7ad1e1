/*
 * Describes one step of a hole: both diameters, depth, wall taper and tip angle, and the top and
 * bottom points of the step. Flags tell whether the step starts the hole, ends it or is a spot
 * face. CumuloDepth measures from the hole top, unlike depth, which covers this step alone.
 * stepfaces lists the faces forming the step and starts empty rather than null.
 */
using System.Collections.Generic;

namespace QuaraRia.Models
{
    /// <summary>
    /// 穴段の形状(径は直径、角度は度、座標は工具平面座標)
    /// </summary>
    public class HoleStepInfo
    {
        /// <summary>段番号(1から)</summary>
        public int step { get; set; }
        public double diamtop { get; set; }
        public double diambtm { get; set; }
        /// <summary>段の深さ(先端円錐を含む)</summary>
        public double depth { get; set; }
        /// <summary>テーパ角(壁と穴軸の角度)</summary>
        public double taper_angle { get; set; }
        /// <summary>穴底円錐の先端角</summary>
        public double tip_angle { get; set; }
        public double steptop_X { get; set; }
        public double steptop_Y { get; set; }
        public double steptop_Z { get; set; }
        public double stepbtm_X { get; set; }
        public double stepbtm_Y { get; set; }
        public double stepbtm_Z { get; set; }
        /// <summary>穴上面から段下端までの深さ</summary>
        public double CumuloDepth { get; set; }
        public bool IsHoleStart { get; set; }
        public bool IsHoleEnd { get; set; }
        public bool IsSpotFace { get; set; }
        public List<HoleStepFace> stepfaces { get; set; } = new List<HoleStepFace>();
    }
}
