/*
 * Holds one hole's top height and its steps; HoleGroup.holedatas keeps one entry per hole.
 */
using System.Collections.Generic;

namespace QuaraRia.Models
{
    /// <summary>
    /// 穴グループ内の1穴:穴段と穴上面Z(工具平面座標)
    /// </summary>
    public class HoleGeometry
    {
        public double holetop_vz { get; set; }
        public List<HoleStepInfo> holesteps { get; set; } = new List<HoleStepInfo>();
    }
}
