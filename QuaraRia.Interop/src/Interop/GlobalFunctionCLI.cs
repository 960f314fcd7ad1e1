/*
 * Reads the open part's changed flag and resets it to false; neither wrapper adds logic of its
 * own.
 */
namespace Mastercam.IO.Interop
{
    /// <summary>The open part's "changed" flag.</summary>
    public static class GlobalFunctionCLI
    {
        public static bool CheckFileDBChangedCLI() => FileManager.IsDatabaseChanged;

        public static void SetDBUnchangedCLI() => FileManager.IsDatabaseChanged = false;
    }
}
