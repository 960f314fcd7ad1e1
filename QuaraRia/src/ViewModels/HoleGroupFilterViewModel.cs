using System.Collections.ObjectModel;
using System.Linq;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴グループ割当ツリーの絞り込み設定: 工具平面ごとの表示有無
    /// </summary>
    public class HoleGroupFilterViewModel : NotifyViewModelBase
    {
        public ObservableCollection<FilterPlaneItem> FilterPlaneList { get; } = new ObservableCollection<FilterPlaneItem>();

        public HoleGroupFilterViewModel()
        {
        }

        /// <summary>
        /// One entry per plane id in the tree, in tree order, all visible.
        /// </summary>
        public HoleGroupFilterViewModel(ObservableCollection<HoleGroupAssignSolidViewModel> assignTree)
        {
            foreach (HoleGroupAssignPlaneViewModel plane in assignTree.SelectMany(sld => sld.SldPlaneList))
            {
                if (FilterPlaneList.Any(item => item.PlaneId == plane.PlaneId)) continue;
                FilterPlaneList.Add(new FilterPlaneItem { PlaneId = plane.PlaneId, PlaneName = plane.PlaneName });
            }
        }

        /// <summary>
        /// A plane not in the list is shown.
        /// </summary>
        public bool IsPlaneVisible(long planeId)
        {
            FilterPlaneItem item = FilterPlaneList.FirstOrDefault(p => p.PlaneId == planeId);
            return item == null || item.IsPlaneVisible;
        }
    }
}
