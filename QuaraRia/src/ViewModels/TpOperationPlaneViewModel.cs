/*
 * Holds a tool-plane row of the preview tree with the operations and tools under that plane;
 * PlaneId is -1 until set, and PlaneOperationCount is stored, not counted from the lists.
 */
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// ツールパスプレビューのツリーの工具平面行
    /// </summary>
    public class TpOperationPlaneViewModel : NotifyViewModelBase
    {
        public long PlaneId { get; set; } = -1;
        public string PlaneName { get; set; }
        public int PlaneOperationCount { get; set; }
        public ObservableCollection<TpOperationViewModel> PlaneTpOperationList { get; } = new ObservableCollection<TpOperationViewModel>();
        public ObservableCollection<TpOperationToolViewModel> PlaneTpToolList { get; } = new ObservableCollection<TpOperationToolViewModel>();
    }
}
