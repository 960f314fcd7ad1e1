using System;

namespace Mastercam.IO.Interop
{
    /// <summary>Adds operations from operation libraries to the open part.</summary>
    public static class CreateToolPathCLI
    {
        /// <summary>Adds the library operation of op to the open part; draws nothing.</summary>
        public static void CreateToolPathHoleOperationCLI(TpOperationAssignCLI op)
        {
            throw new NotImplementedException();
        }
    }
}
