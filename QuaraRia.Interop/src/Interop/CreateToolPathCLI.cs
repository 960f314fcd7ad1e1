using System;
using System.IO;
using System.Linq;
using Mastercam.Database;
using Mastercam.Math;
using Mastercam.Tables;

namespace Mastercam.IO.Interop
{
    /// <summary>Adds operations from operation libraries to the open part.</summary>
    public static class CreateToolPathCLI
    {
        /// <summary>
        /// Adds the library operation of op to the open part with its tool, plane, the holes' faces
        /// and step top points; draws nothing. FileManager.Save writes it with the part.
        /// </summary>
        public static void CreateToolPathHoleOperationCLI(TpOperationAssignCLI op)
        {
            LibraryOperation libOp = FindLibraryOperation(op.CycleMcamOp, op.CycleMcamGp, op.OpId)
                ?? throw new InvalidOperationException("No operation " + op.OpId + " of group " + op.CycleMcamGp + " in " + op.CycleMcamOp);
            FileManager.AddOperation(new PartOperation
            {
                OpLibraryFile = op.CycleMcamOp,
                OpLibraryOpId = libOp.OpId,
                ToolNumber = op.ToolNum,
                ToolName = op.ToolName,
                PlaneId = op.HolePlane,
                Faces = op.StepGeometry.SelectMany(g => g.FaceList).ToList(),
                Points = op.StepGeometry.Select(g => new Point3D(g.StepTop_X, g.StepTop_Y, g.StepTop_Z)).ToList()
            });
        }

        /// <summary>The opId-th (1-based) operation of the named group in the library file; null if the file or operation is missing.</summary>
        internal static LibraryOperation FindLibraryOperation(string opLibFile, string groupName, int opId)
        {
            OperationLibrary lib;
            try { lib = OperationLibrary.Load(opLibFile); }
            catch (IOException) { return null; }
            return lib.Operations.Where(o => o.GroupName == groupName).ElementAtOrDefault(opId - 1);
        }
    }
}
