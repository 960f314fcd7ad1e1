/*
 * Gives the target of one operation for a single hole: the face ids of the step and the centre
 * points at the step's top and bottom.
 */
using System.Collections.Generic;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 工程の加工対象: 穴一つの穴段の面と、穴段上側・下側の中心
    /// </summary>
    public class TpOpGeometry
    {
        public List<int> FaceList { get; set; } = new List<int>();
        public double StepTop_X { get; set; }
        public double StepTop_Y { get; set; }
        public double StepTop_Z { get; set; }
        public double StepBtm_X { get; set; }
        public double StepBtm_Y { get; set; }
        public double StepBtm_Z { get; set; }
    }
}
