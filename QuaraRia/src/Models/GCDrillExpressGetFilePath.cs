/*
 * Builds the folder and file paths the add-in reads and writes, starting from the shared and temp
 * directories that Mastercam's SettingsManager reports. Per-part JSON exchange files go in the
 * temp directory and are named after the current part file, and setting files go under the shared
 * directory. A config file and daily log files go under a public documents folder keyed by the
 * assembly's major version. The helpers join paths by plain string concatenation, so the base
 * directories must already end in a separator. The config and log getters create their folder on
 * demand, and the config getter also seeds a default file.
 */
using Mastercam.IO;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Windows;

namespace QuaraRia.Models
{
    public class GCDrillExpressGetFilePath
    {
        public static string GetSharedPath()
        {
            string shared_dir = SettingsManager.SharedDirectory;
            return shared_dir;
        }
        /// <summary>
        /// Looks for a SharedDir value in HKLM under the keys of earlier versions, counting down
        /// from the assembly's major version minus one while staying above 2023. Example: a major
        /// version of 2026 tries 2025 and then 2024 and returns the first value found. A major
        /// version of 2024 or lower runs no iteration and returns an empty string, as does a search
        /// that finds nothing.
        /// </summary>
        public static string GetOldVersionSharedPath()
        {
            System.Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            int mc_version = ver.Major;

            string shared_dir = SettingsManager.SharedDirectory;
            string registryKeyPath = "SOFTWARE\\CNC Software\\Mastercam " + mc_version.ToString();
            string valueName = "SharedDir";
            string message = "Shared Mastercam " + mc_version.ToString();
            string target = "";
            for (int ver_targt = mc_version - 1; ver_targt > 2023; ver_targt--)
            {
                // A missing key, a missing value or a registry exception is only written to the
                // console, so the search moves on to the next older version.
                try
                {
                    registryKeyPath = "SOFTWARE\\CNC Software\\Mastercam " + ver_targt.ToString();
                    // レジストリキーを開く
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKeyPath))
                    {
                        if (key != null)
                        {
                            // 指定された値を取得
                            object value = key.GetValue(valueName);
                            if (value != null)
                            {
                                target = value.ToString();
                                break;
                            }
                            else
                            {
                                System.Console.WriteLine($"The value '{valueName}' does not exist.");
                            }
                        }
                        else
                        {
                            System.Console.WriteLine($"The registry key '{registryKeyPath}' does not exist.");
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine($"An error occurred: {ex.Message}");
                }
            }
            return target;
        }
        public static string GetTempPath()
        {
            string temp_dir = SettingsManager.TempDirectory;
            return temp_dir;
        }
        public static string GetMcamFileName()
        {
            // Mastercamのファイル名を取得
            string mcam_file_name = FileManager.CurrentFileName;

            // The native call fills this buffer, with the capacity of 255 passed as its size
            // limit; the returned name is the text it wrote.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(255);
            QuaraRia.ExternCppAPI.GCDrillExternCppAPI.GetMcamPartFileNameW(sb.Capacity, sb);
            return sb.ToString();
        }
        /// <summary>
        /// Removes every occurrence of the shared directory text, which turns an absolute path
        /// under it into a relative one; a path outside it comes back unchanged.
        /// </summary>
        public static string CutSharedPath(string folder_path)
        {
            string shared_dir = GCDrillExpressGetFilePath.GetSharedPath();
            string cuted_str = folder_path.Replace(shared_dir, "");

            return cuted_str;
        }
        /// <summary>
        /// Each exchange path is the temp directory, then the part file name, then a fixed suffix,
        /// so part name "P1" gives "&lt;temp&gt;P1_Analyze.json". This method has no empty-name
        /// check, so with no part name it returns just the suffix in the temp directory.
        /// </summary>
        public static string JsonHoleGroupFilePath()
        {
            // ファイルパスの取得
            string temp_dir = GCDrillExpressGetFilePath.GetTempPath();
            string mcam_file_name = GetMcamFileName();

            // ファイル名と、ファイル名のFile.WriteAllTextの指定
            string fileName = "_Analyze.json";
            string fileWritePath = temp_dir + mcam_file_name + fileName;

            return fileWritePath;
        }
        /// <summary>
        /// Returns an empty string when no part file name is available, so callers must check
        /// before reading or writing. The assign, search-tool, select-tool and operation paths
        /// below repeat the same check.
        /// </summary>
        public static string JsonToolPlaneInfoPath()
        {
            // ファイルパスの取得
            string temp_dir = GCDrillExpressGetFilePath.GetTempPath();
            string mcam_file_name = GetMcamFileName();

            // ファイルが入っていない場合
            if (mcam_file_name == "") return string.Empty;

            // ファイル名と、ファイル名のFile.WriteAllTextの指定
            string fileName = "_TlPlane.json";
            string fileWritePath = temp_dir + mcam_file_name + fileName;

            return fileWritePath;
        }
        public static string JsonHoleDefinitionPath(string file_name)
        {
            // ファイルパスの取得
            string shared_dir = GCDrillExpressGetFilePath.GetSharedPath();

            // file_name is appended under a fixed settings subfolder of the shared directory, with
            // no check and without Path.Combine.
            string jsonPath = shared_dir + @"Lantedor\GCDrillExpress\Settings\" + file_name;

            return jsonPath;
        }
        public static string JsonHoleGroupAssignPath()
        {
            // ファイルパスの取得
            string temp_dir = GCDrillExpressGetFilePath.GetTempPath();
            string mcam_file_name = GetMcamFileName();

            // ファイルが入っていない場合
            if (mcam_file_name == "") return string.Empty;

            // ファイル名と、ファイル名のFile.WriteAllTextの指定
            string fileName = "_Assign.json";
            string fileWritePath = temp_dir + mcam_file_name + fileName;

            return fileWritePath;
        }
        public static string JsonHlGrpSearchToolPath()
        {
            // ファイルパスの取得
            string temp_dir = GCDrillExpressGetFilePath.GetTempPath();
            string mcam_file_name = GetMcamFileName();

            // ファイルが入っていない場合
            if (mcam_file_name == "") return string.Empty;

            // ファイル名と、ファイル名のFile.WriteAllTextの指定
            string fileName = "_SearchTl.json";
            string fileWritePath = temp_dir + mcam_file_name + fileName;

            return fileWritePath;
        }
        public static string JsonHlGrpSelectToolPath()
        {
            // ファイルパスの取得
            string temp_dir = GCDrillExpressGetFilePath.GetTempPath();
            string mcam_file_name = GetMcamFileName();

            // ファイルが入っていない場合
            if (mcam_file_name == "") return string.Empty;

            // ファイル名と、ファイル名のFile.WriteAllTextの指定
            string fileName = "_SearchTlCpp.json";
            string fileWritePath = temp_dir + mcam_file_name + fileName;

            return fileWritePath;
        }
        public static string JsonTpOperationPath()
        {
            // ファイルパスの取得
            string temp_dir = GCDrillExpressGetFilePath.GetTempPath();
            string mcam_file_name = GetMcamFileName();
            // ファイルが入っていない場合
            if (mcam_file_name == "") return string.Empty;

            // ファイル名と、ファイル名のFile.WriteAllTextの指定
            string fileName = "_TpOperation.json";
            string fileWritePath = temp_dir + mcam_file_name + fileName;

            return fileWritePath;
        }
        /// <summary>
        /// The major version is the first segment of the assembly version string, so each major
        /// version gets its own config folder.
        /// </summary>
        public static string GetConfigFailePath()
        {
            System.Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            string[] vers = ver.ToString().Split('.');

            string folderPath = @"C:\Users\Public\Documents\Shared Mastercam " + vers[0] + @"\Genetec\GCDrillExpress";
            string filePath = folderPath + "\\3DDrillExpressConfig.json";

            // ファイルとフォルダの存在確認と作成
            if (!Directory.Exists(folderPath))
            {
                // フォルダが存在しない場合
                try
                {
                    Directory.CreateDirectory(folderPath); // 再帰的に作成
                    System.Console.WriteLine($"フォルダが作成されました。");
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine($"フォルダの作成中にエラーが発生しました: {ex.Message}");
                }
            }
            // A missing file is created holding default GCDrillExpressConfig values; if the folder
            // could not be created above, this write throws.
            if (!File.Exists(filePath))
            {
                // ファイルが存在しない場合
                QuaraRia.ViewModels.GCDrillExpressConfig setting = new ViewModels.GCDrillExpressConfig();
                GCDrillExportJson.ExpJsonGeneric(filePath, setting);
            }
            return filePath;
        }

        public static string GetLogFilePath()
        {
            System.Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            string[] vers = ver.ToString().Split('.');

            string folderPath = @"C:\Users\Public\Documents\Shared Mastercam " + vers[0] + @"\Genetec\GCDrillExpress\Logs";
            // There is one log file per day: the name carries the current date as yyyyMMdd, so
            // calls made on different days return different files.
            string filePath = folderPath + "\\" + "3DDrillExpress_" + string.Format("{0:yyyyMMdd}.log", System.DateTime.Now);
            // ファイルとフォルダの存在確認と作成
            if (!Directory.Exists(folderPath))
            {
                // フォルダが存在しない場合
                try
                {
                    Directory.CreateDirectory(folderPath); // 再帰的に作成
                    System.Console.WriteLine($"フォルダが作成されました。");
                }
                catch (System.Exception ex)
                {
                    // Folder creation errors are only printed, and the path is returned either
                    // way.
                    System.Console.WriteLine($"フォルダの作成中にエラーが発生しました: {ex.Message}");
                }
            }
            return filePath;
        }

        public static void OpenLogFolder()
        {
            // Opens the folder that holds today's log file in Explorer; a launch failure is
            // printed, not thrown.
            string folderPath = System.IO.Path.GetDirectoryName(GCDrillExpressGetFilePath.GetLogFilePath());
            try
            {
                Process.Start("explorer.exe", folderPath);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine($"フォルダを開けませんでした: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns capture group 1 of the first regex match as an int, or -1 when nothing matches.
        /// Example: pattern "v(\d+)" on a path containing "v12" gives 12. int.Parse throws if group
        /// 1 is missing or not numeric.
        /// </summary>
        public static int ExtractYearFromFilePath(string filePath, string pattern)
        {
            var match = System.Text.RegularExpressions.Regex.Match(filePath, pattern);
            if (match.Success)
            {
                return int.Parse(match.Groups[1].Value);
            }
            else
            {
                return -1; // 該当する年が見つからなかった場合
            }
        }
    }
}
