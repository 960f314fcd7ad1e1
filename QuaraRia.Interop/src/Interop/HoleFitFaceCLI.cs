using System.Collections.Generic;

namespace Mastercam.IO.Interop
{
    /// <summary>
    /// Faces to select in the host, the highlight colour and the fit factor of the view.
    /// </summary>
    public class HoleFitFaceCLI
    {
        public List<int> FaceList = new List<int>();
        public int Color;
        public double FitRate;

        /// <summary>Selects the request's faces and fits the view to them.</summary>
        public static void HoleGeometryFitCLI(HoleFitFaceCLI fit)
        {
            FileManager.SelectFaces(fit.FaceList, fit.Color, fit.FitRate);
        }
    }
}
