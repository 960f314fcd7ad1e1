/*
 * Represents one tool plane in a filter list, with an id, a name and a visibility flag that
 * notifies bound views.
 */
namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 絞り込み設定の工具平面一件
    /// </summary>
    public class FilterPlaneItem : NotifyViewModelBase
    {
        public long PlaneId { get; set; }
        public string PlaneName { get; set; }

        private bool _IsPlaneVisible = true;
        public bool IsPlaneVisible
        {
            get { return _IsPlaneVisible; }
            set { SetProperty(ref _IsPlaneVisible, value); }
        }
    }
}
