/*
 * Holds a solid row of the preview tree with its plane rows and tool rows; SldTag is -1 until set,
 * and SolidOperationCount is a stored value, not derived from the lists.
 */
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// ツールパスプレビューのツリーのソリッド行
    /// </summary>
    public class TpOperationSolidViewModel : NotifyViewModelBase
    {
        public int SldTag { get; set; } = -1;
        public string SldName { get; set; }
        public int SolidOperationCount { get; set; }
        public ObservableCollection<TpOperationPlaneViewModel> SldTpPlaneList { get; } = new ObservableCollection<TpOperationPlaneViewModel>();
        public ObservableCollection<TpOperationToolViewModel> SldTpToolList { get; } = new ObservableCollection<TpOperationToolViewModel>();
    }
}
