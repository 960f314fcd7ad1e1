// Stand-in for the host's version queries: the running host is version 2026, and a file's
// version is the "FileVersion" number at the top of its JSON (0 when it has none).
using System.IO;
using Newtonsoft.Json.Linq;

namespace Mastercam.IO
{
    public static partial class FileManager
    {
        /// <summary>The running host's version name.</summary>
        public static string MastercamExeVersionName() => "2026.0.0";

        /// <summary>The host version a file was saved with; 0 when it can't be read.</summary>
        public static int MastercamFileVersion(string fileName)
        {
            try
            {
                return JObject.Parse(File.ReadAllText(fileName)).Value<int?>("FileVersion") ?? 0;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
    }
}
