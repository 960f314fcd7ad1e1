using System.Collections.Generic;

namespace Mastercam.IO.Interop
{
    /// <summary>One hole of an operation: its faces and the centre of its step top.</summary>
    public class TpOpGeometryCLI
    {
        public List<int> FaceList = new List<int>();
        public double StepTop_X;
        public double StepTop_Y;
        public double StepTop_Z;
    }
}
