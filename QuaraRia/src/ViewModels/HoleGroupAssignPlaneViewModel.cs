/*
 * Represents one tool plane under a solid in the hole group tree, holding the hole groups found on
 * that plane. Its toolpath checkbox is three-state: setting true or false pushes the value down to
 * every hole group in PlaneHoleList, while null, the mixed state, leaves them alone. The list of
 * selectable planes is taken by reference from the analysed tool plane list, not copied.
 */
using QuaraRia.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴グループ割当ツリーの工具平面行（1ソリッドの1工具平面）
    /// </summary>
    public class HoleGroupAssignPlaneViewModel : NotifyViewModelBase
    {
        /// <summary>
        /// Stays -1 until set, as it does with the parameterless constructor.
        /// </summary>
        private long _PlaneId = -1;
        public long PlaneId
        {
            get { return _PlaneId; }
            set { SetProperty(ref _PlaneId, value); }
        }

        private string _PlaneName;
        public string PlaneName
        {
            get { return _PlaneName; }
            set { SetProperty(ref _PlaneName, value); }
        }

        public int PlaneHoleCount { get; set; }
        public ObservableCollection<HoleGroupAssignViewModel> PlaneHoleList { get; set; } = new ObservableCollection<HoleGroupAssignViewModel>();

        /// <summary>変更先として選べる工具平面（解析結果のリストを共有）</summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<ToolPlaneInfo> ToolPlaneAssignableList { get; set; } = new List<ToolPlaneInfo>();

        private bool? _IsPlnTpCreateChecked = true;
        /// <summary>
        /// ツールパス作成対象。true/false は配下の穴グループにも設定し、null（一部）は配下を変えない。
        /// </summary>
        public bool? IsPlnTpCreateChecked
        {
            get { return _IsPlnTpCreateChecked; }
            set
            {
                // SetProperty's result stops the cascade when the value did not change. For
                // example, setting false twice touches the child rows only once.
                if (!SetProperty(ref _IsPlnTpCreateChecked, value) || value == null) return;
                foreach (HoleGroupAssignViewModel hole in PlaneHoleList)
                    hole.IsHlGrpTpCreateChecked = value;
            }
        }

        private bool _IsVisible = true;
        /// <summary>絞り込みで表示されるか</summary>
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { SetProperty(ref _IsVisible, value); }
        }

        public HoleGroupAssignPlaneViewModel()
        {
        }

        public HoleGroupAssignPlaneViewModel(HoleGroup hlgrp)
        {
            PlaneId = hlgrp.holeplane;
            PlaneName = hlgrp.planename;
        }

        public void SetAssinableToolPlaneList(ToolPlaneList tlPlaneList)
        {
            ToolPlaneAssignableList = tlPlaneList.ToolPlanes;
        }
    }
}
