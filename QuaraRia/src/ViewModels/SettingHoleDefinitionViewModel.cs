/*
 * Holds the hole-definition editing state: the definition and group lists, two sort modes, and the
 * DefHole, DefStep, DefRange and DefCycle being edited. IsDirty is sticky. Handlers added in the
 * list setters set it, as do selected setters, and CheckPropertyIsDirty folds in the items' own
 * flags; only ResetPropertyIsDirty clears it. Sorting rearranges the lists in place and does not
 * count as an edit. Adding, copying and deleting definitions and groups renumber ids, keep colour
 * and step-count pairs distinct, re-sort, and refresh the visibility and deletable flags.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴形状定義の編集状態: 一覧、グループ、選択中の DefHole→DefStep→DefRange→DefCycle
    /// </summary>
    public class SettingHoleDefinitionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The lists are created before ResetPropertyIsDirty because it iterates
        /// HoleDefinitionList. The list setters mark the instance dirty, and that final reset
        /// clears it.
        /// </summary>
        public SettingHoleDefinitionViewModel()
        {
            HoleDefinitionList = new ObservableCollection<DefineHole>();
            HoleDefGroupList = new ObservableCollection<HoleDefGroup>();
            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Deep copy: the lists and the selection chain are rebuilt, so edits to the copy do not
        /// reach the source.
        /// </summary>
        public SettingHoleDefinitionViewModel(SettingHoleDefinitionViewModel src)
        {
            holeDefFile = src.holeDefFile;
            holeDefComm = src.holeDefComm;
            // Each definition and group is rebuilt with its copy constructor, so the new lists
            // hold separate objects.
            HoleDefinitionList = new ObservableCollection<DefineHole>(src.HoleDefinitionList.Select(h => new DefineHole(h)));
            HoleDefGroupList = new ObservableCollection<HoleDefGroup>(src.HoleDefGroupList.Select(g => new HoleDefGroup(g)));
            // The selection chain is copied as fresh objects too, so DefHole here is not one of
            // the entries in the new HoleDefinitionList.
            DefHole = new DefineHole(src.DefHole);
            DefStep = new DefineStep(src.DefStep);
            DefRange = new DefineRange(src.DefRange);
            DefCycle = new DefineCycle(src.DefCycle);
            // The backing fields are written directly so the sort-mode setters do not re-sort
            // lists that were copied in source order.
            _HoleGroupSortMode = src.HoleGroupSortMode;
            _HoleDefSortMode = src.HoleDefSortMode;
            ResetPropertyIsDirty();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string holeDefFile { get; set; } = "";

        private string _holeDefComm = "";
        /// <summary>
        /// This class's OnPropertyChanged does not touch IsDirty, so setters that count as edits
        /// set it themselves. Replacing DefHole, DefStep, DefRange or DefCycle does not mark the
        /// instance dirty.
        /// </summary>
        public string holeDefComm { get => _holeDefComm; set { if (_holeDefComm != value) { _holeDefComm = value; OnPropertyChanged("holeDefComm"); IsDirty = true; } } }

        private ObservableCollection<DefineHole> _HoleDefinitionList;
        public ObservableCollection<DefineHole> HoleDefinitionList
        {
            get => _HoleDefinitionList;
            set
            {
                _HoleDefinitionList = value;
                // A handler is attached to every list assigned here. Adds, removes and moves mark
                // the instance dirty, except while Reorder has isSorting set.
                _HoleDefinitionList.CollectionChanged += (s, e) => { if (!isSorting) IsDirty = true; };
                IsDirty = true;
                OnPropertyChanged("HoleDefinitionList");
            }
        }

        private ObservableCollection<HoleDefGroup> _HoleDefGroupList;
        public ObservableCollection<HoleDefGroup> HoleDefGroupList
        {
            get => _HoleDefGroupList;
            set
            {
                _HoleDefGroupList = value;
                _HoleDefGroupList.CollectionChanged += (s, e) => { if (!isSorting) IsDirty = true; };
                IsDirty = true;
                OnPropertyChanged("HoleDefGroupList");
            }
        }

        private DefineHole _DefHole = new DefineHole();
        public DefineHole DefHole { get => _DefHole; set { _DefHole = value; OnPropertyChanged("DefHole"); } }

        private DefineStep _DefStep = new DefineStep();
        public DefineStep DefStep { get => _DefStep; set { _DefStep = value; OnPropertyChanged("DefStep"); } }

        private DefineRange _DefRange = new DefineRange();
        public DefineRange DefRange { get => _DefRange; set { _DefRange = value; OnPropertyChanged("DefRange"); } }

        private DefineCycle _DefCycle = new DefineCycle();
        public DefineCycle DefCycle { get => _DefCycle; set { _DefCycle = value; OnPropertyChanged("DefCycle"); } }

        private int _HoleGroupSortMode;
        /// <summary>
        /// グループの並び: 1 名称順、それ以外 登録順(変更時に並べ替える)
        /// </summary>
        public int HoleGroupSortMode
        {
            get => _HoleGroupSortMode;
            // Changing the mode re-sorts at once. Setting the same value does nothing, and neither
            // path marks the instance dirty.
            set { if (_HoleGroupSortMode != value) { _HoleGroupSortMode = value; SortHoleDefGroups(); } }
        }

        private int _HoleDefSortMode;
        /// <summary>
        /// 穴形状定義の並び: 1 名称順、それ以外 登録順(変更時に並べ替える)
        /// </summary>
        public int HoleDefSortMode
        {
            get => _HoleDefSortMode;
            set { if (_HoleDefSortMode != value) { _HoleDefSortMode = value; SortHoleDefinition(); } }
        }

        public bool IsDirty { get; set; }

        private bool isSorting;

        #region Sort & Visibility
        public void SortHoleDefinition()
        {
            // Name order compares hole_comment with the current culture and breaks ties by
            // hole_id, so equal names keep registration order.
            if (HoleDefSortMode == 1)
                Reorder(HoleDefinitionList, HoleDefinitionList.OrderBy(h => h.hole_comment, StringComparer.CurrentCulture).ThenBy(h => h.hole_id));
            else
                Reorder(HoleDefinitionList, HoleDefinitionList.OrderBy(h => h.hole_id));
        }

        public void SortHoleDefGroups()
        {
            if (HoleGroupSortMode == 1)
                Reorder(HoleDefGroupList, HoleDefGroupList.OrderBy(g => g.hole_group_name, StringComparer.CurrentCulture).ThenBy(g => g.hole_group_id));
            else
                Reorder(HoleDefGroupList, HoleDefGroupList.OrderBy(g => g.hole_group_id));
        }

        // 並べ替えは保存内容を変えないので編集扱いしない
        private void Reorder<T>(ObservableCollection<T> list, IOrderedEnumerable<T> order)
        {
            isSorting = true;
            // The target order is materialised before any Move, so moving items cannot disturb it.
            var sorted = order.ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                // Items move in place, so the same collection instance keeps its handlers.
                // Example: ids [3,1,2] sorted to [1,2,3]. Move(1,0) gives [1,3,2], Move(2,1) gives
                // [1,2,3], and the last item is already in place.
                int from = list.IndexOf(sorted[i]);
                if (from != i) list.Move(from, i);
            }
            isSorting = false;
        }

        /// <summary>
        /// Shows a definition when its group is shown; a definition without a known group stays
        /// shown.
        /// </summary>
        public void ResetHoleDefinitionVisible()
        {
            foreach (DefineHole hole in HoleDefinitionList)
            {
                // Matching compares hole_group_name with hole_def_group, and the first group with
                // that name decides.
                HoleDefGroup group = HoleDefGroupList.FirstOrDefault(g => g.hole_group_name == hole.hole_def_group);
                hole.IsVisible = group == null || group.IsVisibleGroup;
            }
        }
        #endregion

        #region Definitions & Groups
        public void AddStepToDefHole(DefineStep step)
        {
            // The step is added before the check, so the step count compared includes it. Example:
            // DefHole has colour 5 and 2 steps, and another definition has colour 5 and 3 steps.
            // After the add both have 3 steps, so DefHole gets -1.
            DefHole.hole_step.Add(step);
            DefineHole hole = DefHole;
            // The ref overload needs a variable, hence the local. It refers to the same object, so
            // a colour change lands on DefHole.
            CheckColorAndStepCountOverlap(ref hole);
        }

        /// <summary>
        /// Adds a copy as the last definition; it shares colour and step count with its source, so
        /// the overlap check takes its colour away.
        /// </summary>
        public void CopyHoleDefinition(DefineHole copy)
        {
            // Count + 1 follows the 1..n numbering kept by DeleteHoleDefinition: with 4
            // definitions, the copy gets id 5.
            copy.hole_id = HoleDefinitionList.Count + 1;
            CheckColorAndStepCountOverlap(ref copy);
            HoleDefinitionList.Add(copy);
            SortHoleDefinition();
            ResetHoleDefinitionVisible();
        }

        /// <summary>
        /// Removes the definition and renumbers hole_id 1..n in registration order.
        /// </summary>
        public void DeleteHoleDefinition(DefineHole hole)
        {
            HoleDefinitionList.Remove(hole);
            int id = 0;
            // Renumbering walks a snapshot in old hole_id order. Example: ids 1,2,3,4 with 2
            // deleted become 1,2,3.
            foreach (DefineHole h in HoleDefinitionList.OrderBy(h => h.hole_id).ToList())
            {
                h.hole_id = ++id;
            }
            SortHoleDefinition();
            // The deleted definition may have been the last user of its group, so the groups'
            // deletable flags are refreshed.
            UpdateGroupDeletable();
        }

        /// <summary>
        /// Adds a group with the next free id.
        /// </summary>
        public void AddGroup(HoleDefGroup group)
        {
            // The id is one past the largest id, or 0 for the first group, which DeleteGroup and
            // UpdateGroupDeletable treat as undeletable. Example: ids 0 and 2 give 3.
            group.hole_group_id = HoleDefGroupList.Count == 0 ? 0 : HoleDefGroupList.Max(g => g.hole_group_id) + 1;
            group.IsVisibleGroup = true;
            HoleDefGroupList.Add(group);
            UpdateGroupDeletable();
            SortHoleDefGroups();
        }

        /// <summary>
        /// Renames the group with the same id, and the definitions that use it.
        /// </summary>
        public void EditGroup(HoleDefGroup group)
        {
            // The argument only supplies an id and a new name; the stored group object is what
            // gets changed.
            HoleDefGroup target = HoleDefGroupList.FirstOrDefault(g => g.hole_group_id == group.hole_group_id);
            if (target == null) return;
            // Definitions are matched on the old name, so this must run before target is renamed.
            foreach (DefineHole hole in HoleDefinitionList.Where(h => h.hole_def_group == target.hole_group_name))
            {
                hole.hole_def_group = group.hole_group_name;
            }
            // DefHole is renamed on its own, since it may be an object outside HoleDefinitionList.
            if (DefHole.hole_def_group == target.hole_group_name) DefHole.hole_def_group = group.hole_group_name;
            target.hole_group_name = group.hole_group_name;
            // A rename changes no list membership, so the dirty flag is set directly.
            IsDirty = true;
            SortHoleDefGroups();
        }

        /// <summary>
        /// Removes the group with the same id unless it is the default group or in use.
        /// </summary>
        public void DeleteGroup(HoleDefGroup group)
        {
            HoleDefGroup target = HoleDefGroupList.FirstOrDefault(g => g.hole_group_id == group.hole_group_id);
            // Nothing happens for an unknown id, for group 0, or for a group whose name a
            // definition still uses.
            if (target == null || target.hole_group_id == 0 || HoleDefinitionList.Any(h => h.hole_def_group == target.hole_group_name)) return;
            HoleDefGroupList.Remove(target);
            ResetHoleDefinitionVisible();
        }

        private void UpdateGroupDeletable()
        {
            foreach (HoleDefGroup group in HoleDefGroupList)
            {
                // A group is deletable only when it is not group 0 and no definition names it, the
                // same test DeleteGroup applies.
                group.IsDeletableGroup = group.hole_group_id != 0 && !HoleDefinitionList.Any(h => h.hole_def_group == group.hole_group_name);
            }
        }
        #endregion

        #region Colour & step count
        /// <summary>
        /// A colour identifies a definition among those with the same step count: a definition
        /// whose colour and step count repeat an earlier one in the list loses its colour (-1).
        /// </summary>
        public void CheckColorAndStepCountOverlap()
        {
            // Earlier entries keep their colour and later duplicates lose it. Example: (colour,
            // steps) of (5,2), (5,3), (5,2). Only the third becomes -1, because the second differs
            // in step count.
            for (int i = 0; i < HoleDefinitionList.Count; i++)
            {
                DefineHole hole = HoleDefinitionList[i];
                if (hole.hole_color < 0) continue;
                for (int j = 0; j < i; j++)
                {
                    if (HoleDefinitionList[j].hole_color == hole.hole_color && HoleDefinitionList[j].HoleStepCount == hole.HoleStepCount)
                    {
                        hole.hole_color = -1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The given definition loses its colour (-1) when another definition (other hole_id) has
        /// the same colour and step count.
        /// </summary>
        public void CheckColorAndStepCountOverlap(ref DefineHole hole)
        {
            if (hole.hole_color < 0) return;
            // A ref parameter cannot be used inside a lambda, so its values are copied to locals
            // first.
            int id = hole.hole_id, color = hole.hole_color, count = hole.HoleStepCount;
            // Excluding the same hole_id keeps the hole from matching itself when it is already in
            // the list.
            if (HoleDefinitionList.Any(h => h.hole_id != id && h.hole_color == color && h.HoleStepCount == count))
                hole.hole_color = -1;
        }
        #endregion

        #region Check & Reset Function
        public bool CheckPropertyIsDirty()
        {
            foreach (DefineHole hole in HoleDefinitionList)
            {
                if (hole.CheckPropertyIsDirty())
                    IsDirty = true;
            }
            // The flag stays true until ResetPropertyIsDirty, even if the items' own flags are
            // cleared later.
            if (DefHole.CheckPropertyIsDirty() || DefStep.CheckPropertyIsDirty())
                IsDirty = true;
            return IsDirty;
        }

        public void ResetPropertyIsDirty()
        {
            foreach (DefineHole hole in HoleDefinitionList)
            {
                hole.ResetPropertyIsDirty();
            }
            DefHole.ResetPropertyIsDirty();
            DefStep.ResetPropertyIsDirty();
            DefRange.ResetPropertyIsDirty();
            DefCycle.ResetPropertyIsDirty();
            IsDirty = false;
        }
        #endregion
    }
}
