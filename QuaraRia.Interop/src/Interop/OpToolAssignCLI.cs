using System.Collections.Generic;

namespace Mastercam.IO.Interop
{
    /// <summary>One operation of a cycle with its tool selection rule and the tools found for it.</summary>
    public class OpToolAssignCLI
    {
        public int OpId;
        public string OpToolType = "";
        public string OpToolSelect = "";
        public int OpCycleType;
        public bool IsFinishOp;
        public bool ClearanceInc;
        public double ClearancePln;
        public bool RetractInc;
        public double RetractPln;
        public int ToolTypeNum;
        public string SearchMethod = "";
        public string CycleMcamOp = "";
        public string CycleMcamGp = "";
        public double SearchDiam;
        public double SearchMinDiam;
        public double SearchMinDepth;
        public bool NeedTaperAngle;
        public double SearchTaperAngle;
        public bool NeedTipAngle;
        public double SearchTipAngle;
        /// <summary>The best fitting tool; ToolNum 0 when none fits.</summary>
        public ToolSearchResultCLI SelectedTool = new ToolSearchResultCLI();
        /// <summary>Every fitting tool, the selected one included; empty when none fits.</summary>
        public List<ToolSearchResultCLI> OtherTools = new List<ToolSearchResultCLI>();
    }
}
