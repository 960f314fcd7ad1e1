/*
 * Holds a tool row of the preview tree, one per tool number and name, with the operations using it
 * and the planes and solids they lie in. ToolNumber is -1 until set, and ToolOperationCount is
 * stored apart from ToolOperationList.
 */
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// ツールパスプレビューのツリーの工具行（工具番号と工具名で一つ）
    /// </summary>
    public class TpOperationToolViewModel : NotifyViewModelBase
    {
        public int ToolNumber { get; set; } = -1;
        public string ToolName { get; set; }
        public string ToolType { get; set; }
        public bool IsAssembly { get; set; }
        public int ToolOperationCount { get; set; }
        public ObservableCollection<TpOperationViewModel> ToolOperationList { get; } = new ObservableCollection<TpOperationViewModel>();
        public ObservableCollection<TpOperationPlaneViewModel> ToolPlaneList { get; } = new ObservableCollection<TpOperationPlaneViewModel>();
        public ObservableCollection<TpOperationSolidViewModel> ToolSolidList { get; } = new ObservableCollection<TpOperationSolidViewModel>();
    }
}
