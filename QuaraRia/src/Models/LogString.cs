/*
 * Holds one log line that can be prefixed with the current time at construction, as in "14:05:09:
 * started"; the one-argument constructor adds no time.
 */
using System;

namespace QuaraRia.Models
{
    public class LogString
    {
        public string LogMessage { get; set; }  // ログのメッセージ、エラーのメッセージ
        public bool bTimeStamp { get; set; }    // 時刻付きか

        public LogString()
        {
            LogMessage = "";
            bTimeStamp = false;
        }
        public LogString(string message) : this(message, false) { }
        public LogString(string message, bool btime)
        {
            if(btime) LogMessage = string.Format("{0:HH:mm:ss}: {1}", DateTime.Now, message);
            else LogMessage = message;
            bTimeStamp = btime;
        }
    }
}
