// Stand-in for the host CAD system's IO API: folders from environment variables, the open part
// (see Database.cs), dialogs, event log, repaint and selection printed as one line each.
using System;
using System.IO;
using Mastercam.App.Exceptions;
using Mastercam.Database;
using Mastercam.IO.Types;

namespace Mastercam.IO.Types
{
    public enum MessageSeverityType
    {
        Information,
        Warning,
        Error
    }
}

namespace Mastercam.IO
{
    /// <summary>Host folders. MCAM_SHARED_DIR and MCAM_TEMP_DIR point them at this machine.</summary>
    public static class SettingsManager
    {
        public static string SharedDirectory => Folder("MCAM_SHARED_DIR", "shared");

        public static string TempDirectory => Folder("MCAM_TEMP_DIR", "temp");

        private static string Folder(string variable, string name)
        {
            string dir = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "mcam-standin", name);
            Directory.CreateDirectory(dir);
            return dir.EndsWith("/") || dir.EndsWith("\\") ? dir : dir + Path.DirectorySeparatorChar;
        }
    }

    public static class DialogManager
    {
        public static void OK(string message, string title) => Console.WriteLine("[dialog] " + title + ": " + message);

        public static void Exception(MastercamException exception) => Console.WriteLine("[dialog] exception: " + exception.Message);
    }

    public static class EventManager
    {
        public static void LogEvent(MessageSeverityType severity, string source, string message) =>
            Console.WriteLine("[event] " + severity + " " + source + ": " + message);
    }

    /// <summary>The open part: the file MCAM_PART_FILE names, in the format of Database.cs.</summary>
    public static partial class FileManager
    {
        private static string currentFileName = Environment.GetEnvironmentVariable("MCAM_PART_FILE") ?? string.Empty;
        private static Part part;

        public static string CurrentFileName => currentFileName;

        /// <summary>The part's content, read on first use.</summary>
        public static Part CurrentPart => part ?? (part = Part.Load(currentFileName));

        /// <summary>Whether the part changed since it was opened or saved.</summary>
        public static bool IsDatabaseChanged { get; set; }

        public static bool Open(string fileName)
        {
            if (!File.Exists(fileName)) return false;
            currentFileName = fileName;
            part = null;
            IsDatabaseChanged = false;
            return true;
        }

        /// <summary>Starts a new, empty part that has no file yet.</summary>
        public static void New()
        {
            currentFileName = string.Empty;
            part = null;
            IsDatabaseChanged = false;
        }

        public static bool Save()
        {
            if (string.IsNullOrEmpty(currentFileName)) return false;
            CurrentPart.Save(currentFileName);
            IsDatabaseChanged = false;
            return true;
        }
    }

    public static class GraphicsManager
    {
        public static void Repaint() => Console.WriteLine("[graphics] repaint");

        public static void ScreenFitUnzoom(double factor) => Console.WriteLine("[graphics] fit, unzoom " + factor);
    }

    public static class SelectionManager
    {
        public static void UnselectAllGeometry()
        {
            FileManager.CurrentPart.SelectedFaces.Clear();
            Console.WriteLine("[selection] none");
        }
    }
}
