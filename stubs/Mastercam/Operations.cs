// Stand-in for the host CAD system's operation manager: operations added to the open part (see
// Database.cs) are kept with it and written by FileManager.Save.
using System.Linq;
using Mastercam.Database;

namespace Mastercam.IO
{
    public static partial class FileManager
    {
        /// <summary>Adds the operation to the open part with the next free id and marks the part changed.</summary>
        public static void AddOperation(PartOperation operation)
        {
            operation.Id = CurrentPart.Operations.Count == 0 ? 1 : CurrentPart.Operations.Max(o => o.Id) + 1;
            CurrentPart.Operations.Add(operation);
            IsDatabaseChanged = true;
        }
    }
}
