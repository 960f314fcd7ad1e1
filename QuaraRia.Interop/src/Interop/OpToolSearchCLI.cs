using System.Collections.Generic;
using System.Linq;
using Mastercam.Tables;

namespace Mastercam.IO.Interop
{
    /// <summary>The tool search of one cycle of a hole group's step.</summary>
    public class OpToolSearchCLI
    {
        public int GroupId;
        public int AssignId;
        public int Step;
        public StandardAssignCLI StdAssign = new StandardAssignCLI();
        public bool IsExistTlCycle;
        public bool IsAddChamfCycle;
        public List<OpToolAssignCLI> CycleToolList = new List<OpToolAssignCLI>();

        /// <summary>Tolerance of diameters (mm) and angles (degrees).</summary>
        private const double Tol = 0.0005;

        /// <summary>
        /// Fills each CycleToolList entry from the tool library: OtherTools gets every tool of the
        /// operation's tool type that fits its selection rule, SelectedTool the largest of them
        /// (lowest number among equals), or an empty result (ToolNum 0) when none fits.
        /// </summary>
        public static void SearchToolfromToolLibraryCLI(string toolLibPath, ref OpToolSearchCLI search)
        {
            List<ToolRecord> tools = ToolLibrary.Load(toolLibPath).Tools;
            foreach (OpToolAssignCLI op in search.CycleToolList)
            {
                int? opToolNumber = op.SearchMethod == "SAME_OP_TOOL"
                    ? CreateToolPathCLI.FindLibraryOperation(op.CycleMcamOp, op.CycleMcamGp, op.OpId)?.ToolNumber : null;
                op.OtherTools = tools.Where(t => t.Type == op.OpToolType && Fits(t, op, opToolNumber))
                    .OrderByDescending(t => t.Diameter).ThenBy(t => t.Number)
                    .Select(t => new ToolSearchResultCLI
                    {
                        ToolNum = t.Number, ToolName = t.Name, ToolType = t.Type, ToolTypeNum = op.ToolTypeNum,
                        TlDiam = t.Diameter, IsAssembly = t.IsAssembly, ThreadPitch = t.ThreadPitch, ThreadLead = t.ThreadLead
                    }).ToList();
                op.SelectedTool = op.OtherTools.FirstOrDefault() ?? new ToolSearchResultCLI();
            }
        }

        /// <summary>
        /// SAME_OP_TOOL: the library operation's tool. PILOT_DIAM: any diameter. MAX_DIAM: diameter
        /// up to SearchDiam; other methods: diameter SearchDiam. Diameter rules also need the
        /// cutting length for SearchMinDepth, the tip/taper angle when asked, and, when
        /// SearchMinDiam is set (circle mill), a diameter below it so the tool fits the hole.
        /// </summary>
        private static bool Fits(ToolRecord t, OpToolAssignCLI op, int? opToolNumber)
        {
            if (op.SearchMethod == "SAME_OP_TOOL") return t.Number == opToolNumber;
            if (op.SearchMethod == "PILOT_DIAM") return true;
            bool diam = op.SearchMethod == "MAX_DIAM" ? t.Diameter <= op.SearchDiam + Tol : System.Math.Abs(t.Diameter - op.SearchDiam) <= Tol;
            return diam && (op.SearchMinDiam <= 0 || t.Diameter < op.SearchMinDiam)
                && t.Length >= op.SearchMinDepth - Tol
                && (!op.NeedTipAngle || System.Math.Abs(t.TipAngle - op.SearchTipAngle) <= Tol)
                && (!op.NeedTaperAngle || System.Math.Abs(t.TaperAngle - op.SearchTaperAngle) <= Tol);
        }
    }
}
