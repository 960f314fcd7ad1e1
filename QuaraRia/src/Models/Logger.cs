/*
 * Writes log lines to the day's log file, placing new text above the existing text so the newest
 * entries appear first. The constructor resolves the file path once and creates an empty file if
 * none exists.
 */
using System.IO;
using System.Collections.Generic;

namespace QuaraRia.Models
{
    public class Logger
    {
        private string LogFilePath;

        public Logger()
        {
            LogFilePath = GCDrillExpressGetFilePath.GetLogFilePath();

            // ファイルが存在しない場合は新規作成
            if (!File.Exists(LogFilePath))
            {
                File.Create(LogFilePath).Close();
            }
        }

        /// <summary>
        /// Each call reads the whole file and rewrites it with the new line in front; I/O errors
        /// are printed to the console and not thrown.
        /// </summary>
        public void Log(LogString logStr)
        {
            string logMessage = logStr.LogMessage + System.Environment.NewLine;

            try
            {
                // 現在のログを読み込み
                string existingLog = File.ReadAllText(LogFilePath);

                // 新しい文字列を先頭に追加
                string updatedLog = logMessage + existingLog;

                // ファイルに書き込む
                File.WriteAllText(LogFilePath, updatedLog);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("ログの書き込みエラー: " + ex.Message);
            }
        }

        /// <summary>
        /// The list keeps its own order as one block, so its first entry lands at the top of the
        /// file, above all earlier writes.
        /// </summary>
        public void LogList(List<LogString> listLog)
        {
            string logMessage = "";
            foreach(var log in listLog)
            {
                logMessage += log.LogMessage + System.Environment.NewLine;
            }

            try
            {
                // 現在のログを読み込み
                string existingLog = File.ReadAllText(LogFilePath);

                // 新しい文字列を先頭に追加
                string updatedLog = logMessage + existingLog;

                // ファイルに書き込む
                File.WriteAllText(LogFilePath, updatedLog);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("ログの書き込みエラー: " + ex.Message);
            }
        }
    }
}
