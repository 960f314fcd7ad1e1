/*
 * Holds one tool found in the tool library for an operation, built either from another instance or
 * from a host search result.
 */
using Mastercam.IO.Interop;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 工具ライブラリから工程に見つけた工具一件
    /// </summary>
    public class TpUseToolInfoViewModel : NotifyViewModelBase
    {
        public int ToolNum { get; set; }
        public string ToolName { get; set; } = string.Empty;
        public string ToolType { get; set; } = string.Empty;
        public int ToolTypeNum { get; set; }
        public double TlDiam { get; set; }
        public bool IsAssembly { get; set; }
        public double ThreadPitch { get; set; }
        public double ThreadLead { get; set; }
        public string ToolLibPath { get; set; } = string.Empty;

        public TpUseToolInfoViewModel()
        {
        }

        public TpUseToolInfoViewModel(TpUseToolInfoViewModel tool)
        {
            // Copies all nine values, the library path included, so the result is a separate tool
            // with equal values.
            ToolNum = tool.ToolNum;
            ToolName = tool.ToolName;
            ToolType = tool.ToolType;
            ToolTypeNum = tool.ToolTypeNum;
            TlDiam = tool.TlDiam;
            IsAssembly = tool.IsAssembly;
            ThreadPitch = tool.ThreadPitch;
            ThreadLead = tool.ThreadLead;
            ToolLibPath = tool.ToolLibPath;
        }

        public TpUseToolInfoViewModel(ToolSearchResultCLI toolCLI)
        {
            // Null names and types from the search result become empty strings, keeping null out
            // of ToString; ToolLibPath is not part of the result and stays empty.
            ToolNum = toolCLI.ToolNum;
            ToolName = toolCLI.ToolName ?? string.Empty;
            ToolType = toolCLI.ToolType ?? string.Empty;
            ToolTypeNum = toolCLI.ToolTypeNum;
            TlDiam = toolCLI.TlDiam;
            IsAssembly = toolCLI.IsAssembly;
            ThreadPitch = toolCLI.ThreadPitch;
            ThreadLead = toolCLI.ThreadLead;
        }

        /// <summary>工具一覧の表示文字列</summary>
        public override string ToString()
        {
            // The diameter is formatted with the current culture: tool 5 named "DRILL", type
            // "Drill", diameter 8.5 shows as "5: DRILL  Drill  直径8.5" where the decimal sign is a
            // point.
            return ToolNum + ": " + ToolName + "  " + ToolType + "  直径" + TlDiam;
        }
    }
}
