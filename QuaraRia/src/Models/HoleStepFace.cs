/*
 * Identifies one face of a hole step and whether that face is planar or conical.
 */
namespace QuaraRia.Models
{
    /// <summary>
    /// 穴段の面(面ID、平面/円錐面)
    /// </summary>
    public class HoleStepFace
    {
        public int face { get; set; }
        public bool IsPlane { get; set; }
        public bool IsCone { get; set; }
    }
}
