using QuaraRia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴属性定義割当ページのモデル: ソリッド／工具平面／穴グループのツリー、候補、工具平面、
    /// 絞り込み、工具検索の進捗
    /// </summary>
    public class DrillExpressExecOperationsViewModel : NotifyViewModelBase
    {
        public ObservableCollection<HoleGroupAssignSolidViewModel> HoleGrp_AssignTree { get; set; } = new ObservableCollection<HoleGroupAssignSolidViewModel>();
        public List<HoleGroupNominate> HoleGrp_NominateList { get; set; } = new List<HoleGroupNominate>();
        public ToolPlaneList TlPlaneList { get; set; } = new ToolPlaneList();

        /// <summary>穴グループ名で絞り込むポップアップの一覧</summary>
        public ObservableCollection<HoleGroupAssignViewModel> HoleGroupPopupList { get; } = new ObservableCollection<HoleGroupAssignViewModel>();

        private HoleGroupFilterViewModel _HoleGroupFilter = new HoleGroupFilterViewModel();
        public HoleGroupFilterViewModel HoleGroupFilter
        {
            get { return _HoleGroupFilter; }
            set { SetProperty(ref _HoleGroupFilter, value); }
        }

        private int _HoleGrpCount;
        public int HoleGrpCount
        {
            get { return _HoleGrpCount; }
            set { SetProperty(ref _HoleGrpCount, value); }
        }

        private int _CurrGrpCount;
        /// <summary>工具検索を終えた穴グループ数</summary>
        public int CurrGrpCount
        {
            get { return _CurrGrpCount; }
            set { SetProperty(ref _CurrGrpCount, value); }
        }

        private double _ProgressValue;
        /// <summary>工具検索の進捗 0..100</summary>
        public double ProgressValue
        {
            get { return _ProgressValue; }
            set { SetProperty(ref _ProgressValue, value); }
        }

        private bool _IsChangeSelected;
        /// <summary>一括変更の対象が選択されているか</summary>
        public bool IsChangeSelected
        {
            get { return _IsChangeSelected; }
            set { SetProperty(ref _IsChangeSelected, value); }
        }

        private bool _IsChangeCylinderColor = true;
        /// <summary>ツールパスプレビュー作成時に面の色を穴属性定義色に変えるか</summary>
        public bool IsChangeCylinderColor
        {
            get { return _IsChangeCylinderColor; }
            set { SetProperty(ref _IsChangeCylinderColor, value); }
        }

        /// <summary>面の色を変更済みか</summary>
        public bool CylinderColorChanged { get; set; }

        private string FilterWord = string.Empty;

        /// <summary>
        /// Orders solids by tag, planes by id and groups by id, and refreshes the plane counts and the
        /// plane and solid toolpath checks from the groups below them.
        /// </summary>
        public void SortHoleGroupAssign()
        {
            SortCollection(HoleGrp_AssignTree, sld => sld.SldTag);
            foreach (HoleGroupAssignSolidViewModel sld in HoleGrp_AssignTree)
            {
                SortCollection(sld.SldPlaneList, pln => pln.PlaneId);
                foreach (HoleGroupAssignPlaneViewModel pln in sld.SldPlaneList)
                {
                    SortCollection(pln.PlaneHoleList, hole => hole.GroupId);
                    pln.PlaneHoleCount = pln.PlaneHoleList.Count;
                    pln.IsPlnTpCreateChecked = CombineChecked(pln.PlaneHoleList.Select(hole => hole.IsHlGrpTpCreateChecked));
                }
                sld.IsSldTpCreateChecked = CombineChecked(sld.SldPlaneList.Select(pln => pln.IsPlnTpCreateChecked));
            }
        }

        /// <summary>
        /// Shows the groups whose name contains word (empty: all) on planes the filter shows; a plane
        /// or solid row is shown when a group below it is.
        /// </summary>
        public void FilterHoleGroupAssignTreeVisiblity(string word, HoleGroupFilterViewModel filter)
        {
            FilterWord = (word ?? string.Empty).Trim();
            foreach (HoleGroupAssignSolidViewModel sld in HoleGrp_AssignTree)
            {
                foreach (HoleGroupAssignPlaneViewModel pln in sld.SldPlaneList)
                {
                    bool planeShown = filter == null || filter.IsPlaneVisible(pln.PlaneId);
                    foreach (HoleGroupAssignViewModel hole in pln.PlaneHoleList)
                        hole.IsVisible = planeShown && NameContains(hole, FilterWord);
                    pln.IsVisible = pln.PlaneHoleList.Any(hole => hole.IsVisible);
                }
                sld.IsVisible = sld.SldPlaneList.Any(pln => pln.IsVisible);
            }
        }

        /// <summary>The popup lists each group name containing word once, in tree order.</summary>
        public void FilterHoleGroupAssignTreePopupList(string word)
        {
            string trimmed = (word ?? string.Empty).Trim();
            HoleGroupPopupList.Clear();
            foreach (HoleGroupAssignViewModel hole in AllHoleGroups())
            {
                if (!NameContains(hole, trimmed)) continue;
                if (HoleGroupPopupList.Any(item => item.HoleName == hole.HoleName)) continue;
                HoleGroupPopupList.Add(hole);
            }
        }

        /// <summary>Shows every plane again and reapplies the last name filter.</summary>
        public void ResetHoleGroupFilter()
        {
            foreach (FilterPlaneItem item in HoleGroupFilter.FilterPlaneList)
                item.IsPlaneVisible = true;
            FilterHoleGroupAssignTreeVisiblity(FilterWord, HoleGroupFilter);
        }

        public List<HoleGroupAssignViewModel> GetChangeSelectHoleGroupList()
        {
            return AllHoleGroups().Where(hole => hole.IsChangeSelected).ToList();
        }

        /// <summary>
        /// Puts hlAssignVM in the tree in place of the group with its group id.
        /// </summary>
        public void HoleGroupAssignChange(HoleGroupAssignViewModel hlAssignVM)
        {
            foreach (HoleGroupAssignPlaneViewModel pln in HoleGrp_AssignTree.SelectMany(sld => sld.SldPlaneList))
            {
                for (int i = 0; i < pln.PlaneHoleList.Count; i++)
                {
                    if (pln.PlaneHoleList[i].GroupId != hlAssignVM.GroupId) continue;
                    pln.PlaneHoleList[i] = hlAssignVM;
                    return;
                }
            }
        }

        /// <summary>
        /// Moves the group to the row of newPlane in its solid, adding that row when missing and
        /// dropping the old row when it empties.
        /// </summary>
        public void HoleGroupToolPlaneChange(HoleGroupAssignViewModel hlAssignVM, ToolPlaneInfo newPlane, ToolPlaneList tlPlaneList)
        {
            foreach (HoleGroupAssignSolidViewModel sld in HoleGrp_AssignTree)
            {
                HoleGroupAssignPlaneViewModel oldPln = sld.SldPlaneList.FirstOrDefault(pln => pln.PlaneHoleList.Any(hole => ReferenceEquals(hole, hlAssignVM)));
                if (oldPln == null) continue;
                if (oldPln.PlaneId == newPlane.holeplane) return;

                RemoveByReference(oldPln.PlaneHoleList, hlAssignVM);
                if (oldPln.PlaneHoleList.Count == 0) sld.SldPlaneList.Remove(oldPln);

                HoleGroupAssignPlaneViewModel newPln = sld.SldPlaneList.FirstOrDefault(pln => pln.PlaneId == newPlane.holeplane);
                if (newPln == null)
                {
                    newPln = new HoleGroupAssignPlaneViewModel { PlaneId = newPlane.holeplane, PlaneName = newPlane.planename };
                    newPln.SetAssinableToolPlaneList(tlPlaneList);
                    sld.SldPlaneList.Add(newPln);
                }
                newPln.PlaneHoleList.Add(hlAssignVM);
                SortHoleGroupAssign();
                return;
            }
        }

        /// <summary>
        /// After a plane row took another plane id, moves its groups into the row of the same solid
        /// that already had that id, and drops the renamed row.
        /// </summary>
        public void MergeToolPlaneHoleGroups(HoleGroupAssignPlaneViewModel planeVM, DrillExpressExecOperationsViewModel deExecOpVM)
        {
            foreach (HoleGroupAssignSolidViewModel sld in deExecOpVM.HoleGrp_AssignTree)
            {
                if (!sld.SldPlaneList.Contains(planeVM)) continue;
                HoleGroupAssignPlaneViewModel target = sld.SldPlaneList.FirstOrDefault(pln => pln != planeVM && pln.PlaneId == planeVM.PlaneId);
                if (target != null)
                {
                    foreach (HoleGroupAssignViewModel hole in planeVM.PlaneHoleList)
                        target.PlaneHoleList.Add(hole);
                    sld.SldPlaneList.Remove(planeVM);
                }
                break;
            }
            deExecOpVM.SortHoleGroupAssign();
        }

        private IEnumerable<HoleGroupAssignViewModel> AllHoleGroups()
        {
            return HoleGrp_AssignTree.SelectMany(sld => sld.SldPlaneList).SelectMany(pln => pln.PlaneHoleList);
        }

        private static bool NameContains(HoleGroupAssignViewModel hole, string word)
        {
            return word.Length == 0 || (hole.HoleName ?? string.Empty).IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>false when every child is false, true when every child is true, otherwise null.</summary>
        private static bool? CombineChecked(IEnumerable<bool?> children)
        {
            List<bool?> states = children.ToList();
            if (states.All(state => state == false)) return false;
            if (states.All(state => state == true)) return true;
            return null;
        }

        /// <summary>
        /// Reorders in place with Move, by reference, since groups compare equal by definition.
        /// </summary>
        private static void SortCollection<T, TKey>(ObservableCollection<T> items, Func<T, TKey> key)
        {
            List<T> sorted = items.OrderBy(key).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                if (ReferenceEquals(items[i], sorted[i])) continue;
                int from = i + 1;
                while (!ReferenceEquals(items[from], sorted[i])) from++;
                items.Move(from, i);
            }
        }

        private static void RemoveByReference<T>(ObservableCollection<T> items, T item)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (!ReferenceEquals(items[i], item)) continue;
                items.RemoveAt(i);
                return;
            }
        }
    }
}
