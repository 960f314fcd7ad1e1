/*
 * Represents one solid in the hole group tree, with the tool plane rows below it and a visibility
 * flag. Unlike the plane row, its three-state toolpath checkbox does not push values to its
 * children; it only stores the value and notifies.
 */
using QuaraRia.Models;
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴グループ割当ツリーのソリッド行
    /// </summary>
    public class HoleGroupAssignSolidViewModel : NotifyViewModelBase
    {
        /// <summary>
        /// Stays -1 until the constructor copies the solid's tag from a hole group.
        /// </summary>
        public int SldTag { get; set; } = -1;
        public string SldName { get; set; }
        public ObservableCollection<HoleGroupAssignPlaneViewModel> SldPlaneList { get; set; } = new ObservableCollection<HoleGroupAssignPlaneViewModel>();

        private bool? _IsSldTpCreateChecked = true;
        /// <summary>ツールパス作成対象: 工具平面行から決まる（null は一部）</summary>
        public bool? IsSldTpCreateChecked
        {
            get { return _IsSldTpCreateChecked; }
            set { SetProperty(ref _IsSldTpCreateChecked, value); }
        }

        private bool _IsVisible = true;
        /// <summary>絞り込みで表示されるか</summary>
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { SetProperty(ref _IsVisible, value); }
        }

        public HoleGroupAssignSolidViewModel()
        {
        }

        public HoleGroupAssignSolidViewModel(HoleGroup hlgrp)
        {
            SldTag = hlgrp.sldtag;
            SldName = hlgrp.sldname;
        }
    }
}
