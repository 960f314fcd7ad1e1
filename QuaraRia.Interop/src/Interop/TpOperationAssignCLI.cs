using System.Collections.Generic;

namespace Mastercam.IO.Interop
{
    /// <summary>One operation to add to the part: a library operation, its tool, plane and holes.</summary>
    public class TpOperationAssignCLI
    {
        /// <summary>Operation library file (full path).</summary>
        public string CycleMcamOp = "";
        /// <summary>Toolpath group name in that library.</summary>
        public string CycleMcamGp = "";
        /// <summary>1-based position of the operation in the group.</summary>
        public int OpId;
        public int ToolNum;
        public string ToolName = "";
        public long HolePlane;
        public List<TpOpGeometryCLI> StepGeometry = new List<TpOpGeometryCLI>();
    }
}
