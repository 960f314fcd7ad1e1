/*
 * Shows the operation picked in the toolpath preview with the tool it uses and the tools it could
 * switch to.
 */
using System.Collections.Generic;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// ツールパスプレビューで選択した工程: 使う工具と、替えられる工具
    /// </summary>
    public class TpOperationInfoViewModel : NotifyViewModelBase
    {
        public TpOperationAssign TpOperation { get; set; }
        public TpUseToolInfoViewModel TpOpTool { get; set; } = new TpUseToolInfoViewModel();
        public List<TpUseToolInfoViewModel> OtherTools { get; set; } = new List<TpUseToolInfoViewModel>();

        public TpOperationInfoViewModel()
        {
        }

        public TpOperationInfoViewModel(TpOperationAssign tpOpAssign)
        {
            TpOperation = tpOpAssign;
            // Shares the assignment's tool object and list instead of copying them, so edits made
            // through them show in tpOpAssign, while replacing TpOpTool here leaves
            // tpOpAssign.UseTool unchanged.
            TpOpTool = tpOpAssign.UseTool;
            OtherTools = tpOpAssign.OtherTools;
        }
    }
}
