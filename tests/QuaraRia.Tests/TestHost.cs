using System.IO;
using Mastercam.Database;
using Mastercam.IO;

namespace QuaraRia.Tests
{
    /// <summary>Files the tests give the stand-in host. Tests that use the host share one collection.</summary>
    internal static class TestHost
    {
        public static string Folder
        {
            get
            {
                string dir = Path.Combine(SettingsManager.TempDirectory, "tests");
                Directory.CreateDirectory(dir);
                return dir + Path.DirectorySeparatorChar;
            }
        }

        public static string WritePart(string name, Part part)
        {
            string path = Folder + name + ".mcam";
            part.Save(path);
            return path;
        }
    }
}
