/*
 * Holds a step's matched hole standard as plain public fields with no behaviour; OpToolSearchCLI
 * carries one in StdAssign, created with string fields set to empty strings rather than null.
 */
namespace Mastercam.IO.Interop
{
    /// <summary>The hole standard matched to a step, as the tool search receives it.</summary>
    public class StandardAssignCLI
    {
        public int StdId;
        public int StdValId;
        public string Norm = "";
        public double Diam;
        public double CenterDepth;
        public double PreDrill_Diam;
        public double PreDrill_Add;
        public double Pitch;
        public double CWidth;
        public string StdType = "";
        public string StdStyle = "";
        public double StdConstValue;
        public bool StdBoolPara0;
        public bool StdBoolPara1;
        public int StdIntPara1;
        public double StdDoublePara1;
        public bool IsMatchStd;
    }
}
