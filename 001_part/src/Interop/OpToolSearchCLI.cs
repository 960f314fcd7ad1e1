using System;
using System.Collections.Generic;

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

        /// <summary>Fills SelectedTool and OtherTools of each CycleToolList entry from the tool library.</summary>
        public static void SearchToolfromToolLibraryCLI(string toolLibPath, ref OpToolSearchCLI search)
        {
            throw new NotImplementedException();
        }
    }
}
