/*
 * Holds the editable definition of a machining step as a tree of bindable objects: a DefineStep
 * has two DefineFeature members (the step feature and an added chamfer cycle), each feature holds
 * DefineRange items, each range holds two DefineCycle members, and each cycle holds DefineOpTool
 * entries plus OpLibGroupInfoViewModel groups that hold further tools. Each class has a deep-copy
 * constructor that rebuilds every nested collection from new objects, so an edited copy never
 * shares children with its source. Change tracking is bottom-up: a leaf setter raises
 * PropertyChanged and sets its own IsDirty. Parents learn of this only by polling their children
 * in CheckPropertyIsDirty, which latches the parent flag to true. ResetPropertyIsDirty cascades
 * downward to clear the whole tree, and each constructor calls it last.
 */
using QuaraRia.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// Root of the tree; IsDirty reports changes anywhere below it by polling both features on
    /// every read.
    /// </summary>
    public class DefineStep : INotifyPropertyChanged
    {
        /// <summary>
        /// Create Define Step
        /// </summary>
        public DefineStep()
        {
            // Each assignment goes through its setter, so most of these raise PropertyChanged and
            // set IsDirty; the step ends with step_standard_id and add_chamf_standard_id at 0 even
            // though their backing fields start at 1.
            step_id = 1;
            step_is_cone = false;
            step_shape_type = "cylinder";
            step_comment = null;
            step_standard_id = 0;
            step_standard_type = null;
            step_standard = null;
            step_is_predrill_diam = false;
            step_is_predrill_depth = false;
            // Both features must be non-null before the reset at the end, because
            // ResetPropertyIsDirty and the IsDirty getter call into step_feature and
            // add_chamfer_cycle.
            step_feature = new DefineFeature();
            step_add_chamf = false;
            add_chamf_standard_id = 0;
            add_chamf_standard = null;
            add_chamfer_cycle = new DefineFeature();
            IsOpLibUpdated = false;

            // Runs after all assignments so that the dirty flags set by the setters above are
            // cleared and a new step starts clean.
            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Deep Copy Create Define Step
        /// </summary>
        public DefineStep(DefineStep defstep)
        {
            // Scalars and strings are copied directly; strings are immutable, so sharing them with
            // the source is harmless.
            step_id = defstep.step_id;
            step_is_cone = defstep.step_is_cone;
            step_shape_type = defstep.step_shape_type;
            step_comment = defstep.step_comment;
            step_standard_id = defstep.step_standard_id;
            step_standard_type = defstep.step_standard_type;
            step_standard = defstep.step_standard;
            step_is_predrill_diam = defstep.step_is_predrill_diam;
            step_is_predrill_depth = defstep.step_is_predrill_depth;
            // Both features are rebuilt through the DefineFeature copy constructor, so ranges,
            // cycles and tools in the copy are new objects and edits to them do not reach defstep.
            step_feature = new DefineFeature(defstep.step_feature);
            step_add_chamf = defstep.step_add_chamf;
            add_chamf_standard_id = defstep.add_chamf_standard_id;
            add_chamf_standard = defstep.add_chamf_standard;
            add_chamfer_cycle = new DefineFeature(defstep.add_chamfer_cycle);
            IsOpLibUpdated = defstep.IsOpLibUpdated;

            // Clears the dirty flags that the copying assignments set, so a fresh copy compares as
            // unchanged until it is edited.
            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Implement for WPF Binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called by every setter in DefineStep after the value has actually changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            // A change to the selected index or to the op-library flag is not treated as an edit
            // of the step, so neither marks it dirty; every other property does.
            if ((propertyName != "SelectedFeatureIndex") && (propertyName != "IsOpLibUpdated"))
                IsDirty = true;
        }
        /// <summary>
        /// Every setter in this class first compares with the stored value and notifies only on a
        /// real change; for example, setting step_id to 1 when it is already 1 raises nothing and
        /// leaves IsDirty as it was.
        /// </summary>
        private int _step_id = 1;
        public int step_id
        {
            get { return _step_id; }
            set
            {
                if (_step_id != value)
                {
                    _step_id = value;
                    OnPropertyChanged("step_id");
                }
            }
        }

        private bool _step_is_cone = false;
        public bool step_is_cone
        {
            get { return _step_is_cone; }
            set
            {
                if (_step_is_cone != value)
                {
                    _step_is_cone = value;
                    OnPropertyChanged("step_is_cone");
                }
            }
        }

        private string _step_shape_type = "cylinder";
        public string step_shape_type
        {
            get { return _step_shape_type; }
            set
            {
                if (_step_shape_type != value)
                {
                    _step_shape_type = value;
                    OnPropertyChanged("step_shape_type");
                }
            }
        }

        /// <summary>
        /// Private auto-property used as the backing store for step_comment.
        /// </summary>
        private string _step_comment { get; set; }
        /// <summary>
        /// 備註
        /// </summary>
        public string step_comment
        {
            get { return _step_comment; }
            set
            {
                if (_step_comment != value)
                {
                    _step_comment = value;
                    OnPropertyChanged("step_comment");
                }
            }
        }

        private int _step_standard_id = 1;
        public int step_standard_id
        {
            get { return _step_standard_id; }
            set
            {
                if (_step_standard_id != value)
                {
                    _step_standard_id = value;
                    OnPropertyChanged("step_standard_id");
                }
            }
        }

        private string _step_standard_type = null;
        public string step_standard_type
        {
            get { return _step_standard_type; }
            set
            {
                if (_step_standard_type != value)
                {
                    _step_standard_type = value;
                    OnPropertyChanged("step_standard_type");
                }
            }
        }

        private string _step_standard = null;
        public string step_standard
        {
            get { return _step_standard; }
            set
            {
                if (_step_standard != value)
                {
                    _step_standard = value;
                    OnPropertyChanged("step_standard");
                }
            }
        }

        private bool _step_is_predrill_diam = false;
        public bool step_is_predrill_diam
        {
            get { return _step_is_predrill_diam; }
            set
            {
                if (_step_is_predrill_diam != value)
                {
                    _step_is_predrill_diam = value;
                    OnPropertyChanged("step_is_predrill_diam");
                }
            }
        }

        private bool _step_is_predrill_depth = false;
        public bool step_is_predrill_depth
        {
            get { return _step_is_predrill_depth; }
            set
            {
                if (_step_is_predrill_depth != value)
                {
                    _step_is_predrill_depth = value;
                    OnPropertyChanged("step_is_predrill_depth");
                }
            }
        }

        /// <summary>
        /// The comparison is by reference, so assigning a different DefineFeature instance dirties
        /// the step even if its contents are equal, while edits inside the current feature bypass
        /// this setter and are found only by CheckPropertyIsDirty.
        /// </summary>
        private DefineFeature _step_feature = new DefineFeature();
        public DefineFeature step_feature
        {
            get { return _step_feature; }
            set
            {
                if (_step_feature != value)
                {
                    _step_feature = value;
                    OnPropertyChanged("step_feature");
                }
            }
        }

        private bool _step_add_chamf = false;
        public bool step_add_chamf
        {
            get { return _step_add_chamf; }
            set
            {
                if (_step_add_chamf != value)
                {
                    _step_add_chamf = value;
                    OnPropertyChanged("step_add_chamf");
                }
            }
        }

        private int _add_chamf_standard_id = 1;
        public int add_chamf_standard_id
        {
            get { return _add_chamf_standard_id; }
            set
            {
                if (_add_chamf_standard_id != value)
                {
                    _add_chamf_standard_id = value;
                    OnPropertyChanged("add_chamf_standard_id");
                }
            }
        }

        /// <summary>
        /// Backing store for add_chamf_standard; it has no initializer and is null until set.
        /// </summary>
        private string _add_chamf_standard { get; set; }
        public string add_chamf_standard
        {
            get { return _add_chamf_standard; }
            set
            {
                // Unlike the other setters, this one raises no PropertyChanged, so changing
                // add_chamf_standard neither updates bindings nor marks the step dirty.
                if (_add_chamf_standard != value)
                {
                    _add_chamf_standard = value;
                }
            }
        }

        /// <summary>
        /// No initializer: this is null until a constructor assigns add_chamfer_cycle, and the
        /// IsDirty getter, CheckPropertyIsOpLibUpdated and ResetPropertyIsDirty all dereference it.
        /// </summary>
        private DefineFeature _add_chamfer_cycle { get; set; }
        public DefineFeature add_chamfer_cycle
        {
            get { return _add_chamfer_cycle; }
            set
            {
                if (_add_chamfer_cycle != value)
                {
                    _add_chamfer_cycle = value;
                    OnPropertyChanged("add_chamfer_cycle");
                }
            }
        }

        /// <summary>
        /// Left out of JSON and, through the filter in OnPropertyChanged, out of dirty tracking.
        /// </summary>
        [JsonIgnore]
        private int _SelectedFeatureIndex = 0;
        [JsonIgnore]
        public int SelectedFeatureIndex
        { 
            get => _SelectedFeatureIndex;
            set
            {
                if(_SelectedFeatureIndex != value)
                {
                    _SelectedFeatureIndex = value;
                    OnPropertyChanged("SelectedFeatureIndex");
                }
            }
        }

        /// <summary>
        /// Serialized, unlike IsDirty; setting it raises PropertyChanged but does not dirty the
        /// step, and CheckPropertyIsOpLibUpdated overwrites the field directly.
        /// </summary>
        private bool _IsOpLibUpdated = false;
        public bool IsOpLibUpdated
        {
            get { return _IsOpLibUpdated; }
            set
            {
                if (_IsOpLibUpdated != value)
                {
                    _IsOpLibUpdated = value;
                    OnPropertyChanged("IsOpLibUpdated");
                }
            }
        }

        /// <summary>
        /// Latch for this step's own edits and for edits found in its features; only a reset or the
        /// setter turns it back to false.
        /// </summary>
        private bool _IsDeirty;
        [JsonIgnore]
        public bool IsDirty
        {
            get
            {
                // Each read polls the features, so reading IsDirty can itself switch the flag to
                // true.
                CheckPropertyIsDirty();
                return _IsDeirty;
            }
            set
            {
                // Stores the value without polling, so OnPropertyChanged and ResetPropertyIsDirty
                // can set it without walking the tree.
                if (_IsDeirty != value)
                {
                    _IsDeirty = value;
                }
            }
        }
        #region Check & Reset Function
        /// <summary>
        /// Check Feature's Property got change and set value. 
        /// </summary>
        public bool CheckPropertyIsOpLibUpdated()
        {
            // Recomputed on every call, so unlike IsDirty it can return to false; for example, if
            // one range in step_feature has an updated exist_tool_cycle, the result is true, and
            // once that cycle's flag is cleared the next call gives false. The field is written
            // directly, so no PropertyChanged is raised.
            if (step_feature.CheckPropertyIsOpLibUpdated() || add_chamfer_cycle.CheckPropertyIsOpLibUpdated())
                _IsOpLibUpdated = true;
            else
                _IsOpLibUpdated = false;

            return _IsOpLibUpdated;
        }
        /// <summary>
        /// Check Property got change and set value. 
        /// </summary>
        public bool CheckPropertyIsDirty()
        {
            // Only ever sets the flag to true. Example: after an op_id change on a tool in a
            // range's exist_tool_cycle, the range's IsDirty getter polls that cycle, which latches
            // its flag; the feature then latches its flag, and so does this step.
            if (step_feature.CheckPropertyIsDirty())
                _IsDeirty = true;
            if (add_chamfer_cycle.CheckPropertyIsDirty())
                _IsDeirty = true;
            return _IsDeirty;
        }
        /// <summary>
        /// Reset Featur's Property Is Dirty
        /// </summary>
        public void ResetPropertyIsDirty()
        {
            // Children are cleared first; if one stayed dirty, the next read of IsDirty would poll
            // it and latch this step again.
            step_feature.ResetPropertyIsDirty();
            add_chamfer_cycle.ResetPropertyIsDirty();

            IsDirty = false;
        }

        #endregion
    }

    /// <summary>
    /// A list of diameter ranges; its IsDirty combines its own setter changes with those polled
    /// from each range.
    /// </summary>
    public class DefineFeature : INotifyPropertyChanged
    {
        /// <summary>
        /// Create Define Feature
        /// </summary>
        public DefineFeature()
        {
            // Replacing feature_range raises notifications and dirties the feature, so the reset
            // must follow it.
            feature_range = new ObservableCollection<DefineRange>();
            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Deep Copy Create Define Feature
        /// </summary>
        public DefineFeature(DefineFeature deffeature)
        {
            // Each range is rebuilt through the DefineRange copy constructor, which copies its
            // cycles and tools in turn.
            feature_range = new ObservableCollection<DefineRange>();
            foreach (DefineRange item in deffeature.feature_range)
            {
                DefineRange tmp = new DefineRange(item);
                feature_range.Add(tmp);
            }
            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Implement for WPF Binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// No property is excluded here: every change marks the feature dirty.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            IsDirty = true;
        }
        /// <summary>
        /// Derived from the collection size, e.g. 3 ranges give 3. It is announced only when the
        /// whole collection is replaced, not when items are added to or removed from it in place.
        /// </summary>
        public int feature_variation => feature_range.Count;

        ObservableCollection<DefineRange> _feature_range = new ObservableCollection<DefineRange>();
        public ObservableCollection<DefineRange> feature_range
        {
            get { return _feature_range; }
            set
            {
                if (_feature_range != value)
                {
                    _feature_range = value;
                    // feature_variation depends on the new collection, so it is announced together
                    // with feature_range.
                    OnPropertyChanged("feature_range");
                    OnPropertyChanged("feature_variation");
                }
            }
        }

        private bool _IsDeirty;
        [JsonIgnore]
        public bool IsDirty
        {
            get
            {
                // Polls every range before answering, as in DefineStep.
                CheckPropertyIsDirty();
                return _IsDeirty;
            }
            set
            {
                if (_IsDeirty != value)
                {
                    _IsDeirty = value;
                }
            }
        }
        #region Check & Reset Function
        /// <summary>
        /// Check Feature's Property got change and set value. 
        /// </summary>
        public bool CheckPropertyIsOpLibUpdated()
        {
            // True if either cycle of any range reports IsOpLibUpdated; an empty feature_range
            // gives false. Nothing is stored and no flag changes.
            bool isopgpupdated = false;

            foreach (DefineRange rangeinfo in feature_range)
            {

                if (rangeinfo.exist_tool_cycle.IsOpLibUpdated)
                    isopgpupdated = true;
                if (rangeinfo.no_exist_tool_cycle.IsOpLibUpdated)
                    isopgpupdated = true;
            }

            return isopgpupdated;
        }
        /// <summary>
        /// Check Property got change and set value. 
        /// </summary>
        public bool CheckPropertyIsDirty()
        {
            // Latches to true if any range is dirty; it never clears the flag, and an empty
            // collection leaves it as it was.
            foreach (DefineRange range in feature_range)
            {
                if (range.IsDirty)
                    _IsDeirty = true;
            }

            return _IsDeirty;
        }
        /// <summary>
        /// Reset Feature's Property Is Dirty
        /// </summary>
        public void ResetPropertyIsDirty()
        {
            // Every range is cleared before this feature, so the next poll does not immediately
            // latch it again.
            foreach (DefineRange range in feature_range)
            {
                range.ResetPropertyIsDirty();
            }
            IsDirty = false;
        }

        #endregion
    }

    /// <summary>
    /// One diameter band with two alternative cycles: exist_tool_cycle and no_exist_tool_cycle.
    /// </summary>
    public class DefineRange : INotifyPropertyChanged
    {
        /// <summary>
        /// Create Define Range
        /// </summary>
        public DefineRange()
        {
            // The default band runs from 0 to 99999, with no alternate cycle defined.
            range_id = 1;
            range_min_diam = 0;
            range_max_diam = 99999;
            is_define_no_tool_cycle = false;
            exist_tool_cycle = new DefineCycle();
            no_exist_tool_cycle = new DefineCycle();

            // Clears the dirty flags that the setters above have just set.
            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Deep Copy Create Define Range
        /// </summary>
        public DefineRange(DefineRange defrange)
        {
            // Both cycles are rebuilt through the DefineCycle copy constructor, so their tool
            // lists are new objects.
            range_id = defrange.range_id;
            range_min_diam = defrange.range_min_diam;
            range_max_diam = defrange.range_max_diam;
            is_define_no_tool_cycle = defrange.is_define_no_tool_cycle;
            exist_tool_cycle = new DefineCycle(defrange.exist_tool_cycle);
            no_exist_tool_cycle = new DefineCycle(defrange.no_exist_tool_cycle);

            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Implement for WPF Binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Every change to a range property marks the range dirty.
            IsDirty = true;
        }

        private int _range_id = 0;
        public int range_id
        {
            get { return _range_id; }
            set
            {
                if (_range_id != value)
                {
                    _range_id = value;
                    OnPropertyChanged("range_id");
                }
            }
        }

        private double _range_min_diam;
        public double range_min_diam
        {
            get { return _range_min_diam; }
            set
            {
                if (_range_min_diam != value)
                {
                    _range_min_diam = value;
                    OnPropertyChanged("range_min_diam");
                }
            }
        }


        private double _range_max_diam;
        public double range_max_diam
        {
            get { return _range_max_diam; }
            set
            {
                if (_range_max_diam != value)
                {
                    _range_max_diam = value;
                    OnPropertyChanged("range_max_diam");
                }
            }
        }

        /// <summary>
        /// This flag does not create or remove no_exist_tool_cycle: both cycles exist after
        /// construction, and both are polled for dirty state whatever the flag says.
        /// </summary>
        private bool _is_define_no_tool_cycle = false;
        public bool is_define_no_tool_cycle
        {
            get { return _is_define_no_tool_cycle; }
            set
            {
                if (_is_define_no_tool_cycle != value)
                {
                    _is_define_no_tool_cycle = value;
                    OnPropertyChanged("is_define_no_tool_cycle");
                }
            }
        }

        private DefineCycle _exist_tool_cycle = new DefineCycle();
        public DefineCycle exist_tool_cycle
        {
            get { return _exist_tool_cycle; }
            set
            {
                if (_exist_tool_cycle != value)
                {
                    _exist_tool_cycle = value;
                    OnPropertyChanged("exist_tool_cycle");
                }
            }
        }

        private DefineCycle _no_exist_tool_cycle = new DefineCycle();
        public DefineCycle no_exist_tool_cycle
        {
            get { return _no_exist_tool_cycle; }
            set
            {
                if (_no_exist_tool_cycle != value)
                {
                    _no_exist_tool_cycle = value;
                    OnPropertyChanged("no_exist_tool_cycle");
                }
            }
        }
        private bool _IsDeirty;
        [JsonIgnore]
        public bool IsDirty
        {
            get
            {
                // Polls both cycles on each read, so edits to their tools surface here.
                CheckPropertyIsDirty();
                return _IsDeirty;
            }
            set
            {
                if (_IsDeirty != value)
                {
                    _IsDeirty = value;
                }
            }
        }
        #region Check & Reset Function
        /// <summary>
        /// Check Property got change and set value. 
        /// </summary>
        public bool CheckPropertyIsDirty()
        {
            // DefineCycle.IsDirty does not poll on its own, so CheckPropertyIsDirty is called
            // explicitly to make each cycle look at its tools first.
            if (exist_tool_cycle.CheckPropertyIsDirty())
                _IsDeirty = true;
            if (no_exist_tool_cycle.CheckPropertyIsDirty())
                _IsDeirty = true;

            return _IsDeirty;
        }

        /// <summary>
        /// Reset Range's Property Is Dirty
        /// </summary>
        public void ResetPropertyIsDirty()
        {
            // Cycles are cleared before the range, so a later read does not latch the range again.
            exist_tool_cycle.ResetPropertyIsDirty();
            no_exist_tool_cycle.ResetPropertyIsDirty();

            IsDirty = false;
        }

        #endregion
    }

    /// <summary>
    /// A cycle holds the selected operation and group names, the operation steps and the op-library
    /// groups; it polls only operation_step for dirty tools.
    /// </summary>
    public class DefineCycle : INotifyPropertyChanged
    {
        /// <summary>
        /// Create Define Cycle
        /// </summary>
        public DefineCycle()
        {
            // Assignments equal to the backing defaults (null, 0, false) raise nothing. The new
            // collections are different references and do raise notifications, so the reset at the
            // end is still needed.
            cycle_mcamop = null;
            cycle_mcamgp = null;
            operation_num = 0;
            operation_step = new List<DefineOpTool>() { };
            McamOpLastModified = null;
            IsOpLibUpdated = false;
            opLibGrpList = new ObservableCollection<OpLibGroupInfoViewModel>();

            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Deep Copy Create Define Cycle
        /// </summary>
        public DefineCycle(DefineCycle defcycle)
        {
            // The names are copied before the lists because the cycle_mcamop and cycle_mcamgp
            // setters replace operation_step (and opLibGrpList); copying the lists first would
            // lose them.
            cycle_mcamop = defcycle.cycle_mcamop;
            cycle_mcamgp = defcycle.cycle_mcamgp;
            operation_num = defcycle.operation_num;
            McamOpLastModified = defcycle.McamOpLastModified;
            IsOpLibUpdated = defcycle.IsOpLibUpdated;
            operation_step = new List<DefineOpTool>() { };
            // Each tool is rebuilt through the DefineOpTool copy constructor, so the copy's tools
            // start clean and are independent of the source.
            foreach (DefineOpTool item in defcycle.operation_step)
            {
                DefineOpTool tmp = new DefineOpTool(item);
                operation_step.Add(tmp);
            }
            opLibGrpList = new ObservableCollection<OpLibGroupInfoViewModel>();
            // Groups are rebuilt through the OpLibGroupInfoViewModel copy constructor, which also
            // copies each group's tools.
            foreach (OpLibGroupInfoViewModel opLibGp in defcycle.opLibGrpList)
            {
                OpLibGroupInfoViewModel tmp = new OpLibGroupInfoViewModel(opLibGp);
                opLibGrpList.Add(tmp);
            }

            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Implement for WPF Binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Every cycle property change, including IsOpLibUpdated, marks the cycle dirty.
            IsDirty = true;
        }

        private string _cycle_mcamop;
        public string cycle_mcamop
        {
            get { return _cycle_mcamop; }
            set
            {
                if (_cycle_mcamop != value)
                {
                    _cycle_mcamop = value;

                    // Choosing a different operation discards the steps and groups built for the
                    // old one; each replacement raises its own notification before cycle_mcamop is
                    // announced.
                    operation_step = new List<DefineOpTool>() { };
                    opLibGrpList = new ObservableCollection<OpLibGroupInfoViewModel>();
                    OnPropertyChanged("cycle_mcamop");
                }
            }
        }

        private string _cycle_mcamgp;
        public string cycle_mcamgp
        {
            get { return _cycle_mcamgp; }
            set
            {
                if (_cycle_mcamgp != value)
                {
                    _cycle_mcamgp = value;

                    // Changing the group clears only the operation steps; opLibGrpList is kept.
                    operation_step = new List<DefineOpTool>() { };
                    OnPropertyChanged("cycle_mcamgp");
                }
            }
        }

        /// <summary>
        /// Nullable, so null means no timestamp has been recorded; the copy constructor copies the
        /// value.
        /// </summary>
        private DateTime? _McamOpLastModified = null;
        public DateTime? McamOpLastModified
        {
            get { return _McamOpLastModified; }
            set
            {
                if (_McamOpLastModified != value)
                {
                    _McamOpLastModified = value;
                    OnPropertyChanged("McamOpLastModified");
                }
            }
        }

        /// <summary>
        /// A stored number set separately from operation_step; nothing in this class ties it to
        /// operation_step.Count.
        /// </summary>
        private int _operation_num;
        public int operation_num
        {
            get { return _operation_num; }
            set
            {
                if (_operation_num != value)
                {
                    _operation_num = value;
                    OnPropertyChanged("operation_num");
                }
            }
        }

        private bool _IsOpLibUpdated = false;
        public bool IsOpLibUpdated
        {
            get { return _IsOpLibUpdated; }
            set
            {
                if (_IsOpLibUpdated != value)
                {
                    _IsOpLibUpdated = value;
                    OnPropertyChanged("IsOpLibUpdated");
                }
            }
        }

        /// <summary>
        /// A plain List raises nothing when tools are added or removed in place; only assigning a
        /// new list notifies and dirties the cycle.
        /// </summary>
        private List<DefineOpTool> _operation_step = new List<DefineOpTool>() { };
        public List<DefineOpTool> operation_step
        {
            get { return _operation_step; }
            set
            {
                if (_operation_step != value)
                {
                    _operation_step = value;
                    OnPropertyChanged("operation_step");
                }
            }
        }

        private ObservableCollection<OpLibGroupInfoViewModel> _opLibGrpList = new ObservableCollection<OpLibGroupInfoViewModel>();
        public ObservableCollection<OpLibGroupInfoViewModel> opLibGrpList
        {
            get { return _opLibGrpList; }
            set
            {
                if (_opLibGrpList != value)
                {
                    _opLibGrpList = value;
                    OnPropertyChanged("opLibGrpList");
                }
            }
        }

        /// <summary>
        /// A plain flag: reading it does not poll the tools, so callers must use
        /// CheckPropertyIsDirty, as DefineRange does.
        /// </summary>
        [JsonIgnore]
        public bool IsDirty { get; set; }
        #region Check & Reset Function
        /// <summary>
        /// Check Property got change and set value. 
        /// </summary>
        public bool CheckPropertyIsDirty()
        {
            // Latches to true if any tool in operation_step is dirty; tools inside opLibGrpList
            // are not checked.
            foreach (DefineOpTool deftool in operation_step)
            {
                if (deftool.IsDirty)
                    IsDirty = true;
            }

            return IsDirty;
        }

        /// <summary>
        /// Reset Cycle's Property Is Dirty
        /// </summary>
        public void ResetPropertyIsDirty()
        {
            foreach (DefineOpTool deftool in operation_step)
            {
                // Tool flags are cleared directly, because DefineOpTool has no reset method of its
                // own.
                deftool.IsDirty = false;
            }
            IsDirty = false;
        }

        #endregion
    }

    /// <summary>
    /// A named op-library group with its own tool list; it has no dirty tracking.
    /// </summary>
    public class OpLibGroupInfoViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Setters in this class notify on every assignment, even when the value is unchanged.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _OpLibGroupId = 0;
        public int OpLibGroupId
        {
            get { return _OpLibGroupId; }
            set { _OpLibGroupId = value; OnPropertyChanged("OpLibGroupId"); }
        }

        private string _OpLibGroupName = null;
        public string OpLibGroupName
        {
            get { return _OpLibGroupName; }
            set { _OpLibGroupName = value; OnPropertyChanged("OpLibGroupName"); }
        }

        private ObservableCollection<DefineOpTool> _OpLibTpList = new ObservableCollection<DefineOpTool>();
        public ObservableCollection<DefineOpTool> OpLibTpList
        {
            get { return _OpLibTpList; }
            set
            {
                _OpLibTpList = value; OnPropertyChanged("OpLibTpList");
            }
        }

        public OpLibGroupInfoViewModel() 
        {
            OpLibGroupId = 0;
            OpLibGroupName = string.Empty;
            OpLibTpList = new ObservableCollection<DefineOpTool>();
        }

        /// <summary>
        /// Each tool is copied into a new ObservableCollection, so group copies do not share
        /// DefineOpTool instances.
        /// </summary>
        public OpLibGroupInfoViewModel(OpLibGroupInfoViewModel opLibGpInfo) 
        {
            OpLibGroupId = opLibGpInfo.OpLibGroupId;
            OpLibGroupName = opLibGpInfo.OpLibGroupName;
            OpLibTpList = new ObservableCollection<DefineOpTool>();
            foreach (DefineOpTool optool in opLibGpInfo.OpLibTpList)
            {
                DefineOpTool tmp = new DefineOpTool(optool);
                OpLibTpList.Add(tmp);
            }
        }
    }

    /// <summary>
    /// Leaf of the tree; OnPropertyChanged sets its IsDirty, and DefineCycle reads and clears it.
    /// </summary>
    public class DefineOpTool : INotifyPropertyChanged
    {
        /// <summary>
        /// Create Define Op Tool
        /// </summary>
        public DefineOpTool()
        {
            op_id = 0;
            op_tool_type = null;
            op_cycle_type = 0;
            op_tool_select = null;
            // Must run last: each setter above that changes a value sets IsDirty to true through
            // OnPropertyChanged.
            IsDirty = false;
        }

        /// <summary>
        /// Deep Copy Create Define Op Tool
        /// </summary>
        public DefineOpTool(DefineOpTool deftool)
        {
            op_id = deftool.op_id;
            op_tool_type = deftool.op_tool_type;
            op_cycle_type = deftool.op_cycle_type;
            op_tool_select = deftool.op_tool_select;
            IsDirty = false;
        }

        /// <summary>
        /// 使用OpLibInfo, 建立 DefineOpTool
        /// </summary>
        /// <param name="opLibInfo"></param>
        public DefineOpTool(OpLibInfo opLibInfo)
        {
            // Builds a tool entry from library data with op_id 1 and op_tool_select
            // "SAME_OP_TOOL".
            op_id = 1;
            // ToolTypeNum is turned into an MCToolType value by
            // EnumConvertHelper.GetEnumValueFromInt, and its ToString name is what gets stored.
            op_tool_type = EnumConvertHelper.GetEnumValueFromInt<MCToolType>(opLibInfo.ToolTypeNum).ToString();
            op_cycle_type = opLibInfo.CycleTypeNum;
            op_tool_select = "SAME_OP_TOOL";
            IsDirty = false;
        }

        /// <summary>
        /// Implement for WPF Binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Every change marks the tool dirty; only DefineCycle.ResetPropertyIsDirty or a direct
            // assignment clears it.
            IsDirty = true;
        }

        private int _op_id = 0;
        public int op_id
        {
            get { return _op_id; }
            set
            {
                if (_op_id != value)
                {
                    _op_id = value;
                    OnPropertyChanged("op_id");
                }
            }
        }
        private string _op_tool_type;
        public string op_tool_type
        {
            get { return _op_tool_type; }
            set
            {
                if (_op_tool_type != value)
                {
                    _op_tool_type = value;
                    OnPropertyChanged("op_tool_type");
                }
            }
        }
        private int _op_cycle_type = 0;
        public int op_cycle_type
        {
            get { return _op_cycle_type; }
            set
            {
                if (_op_cycle_type != value)
                {
                    _op_cycle_type = value;
                    OnPropertyChanged("op_cycle_type");
                }
            }
        }
        private string _op_tool_select;
        public string op_tool_select
        {
            get { return _op_tool_select; }
            set
            {
                if (_op_tool_select != value)
                {
                    _op_tool_select = value;
                    OnPropertyChanged("op_tool_select");
                }
            }
        }

        [JsonIgnore]
        public bool IsDirty {  get; set; }
    }
}
