/*
 * Holds one editable hole definition: id, name, comment, palette color, group name and an
 * observable list of DefineStep objects, raising PropertyChanged for binding. Edits to its own
 * properties and to step membership mark it dirty. Changes inside a step are pulled in only when
 * IsDirty is read or CheckPropertyIsDirty runs. Both constructors end clean. JSON covers the
 * stored fields and the steps but not the count, visibility or status flags.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴形状定義(*.hldefのHoleDefinition)。段の状態は問い合わせ時に集める
    /// </summary>
    public class DefineHole : INotifyPropertyChanged
    {
        public DefineHole()
        {
            hole_id = 1;
            hole_name = null;
            hole_comment = null;
            hole_color = 0;
            hole_def_group = null;
            hole_step = new ObservableCollection<DefineStep>();
            // Assigning hole_step above went through its setter and marked the hole dirty, so the
            // flag is cleared last.
            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Deep Copy Create Define Hole
        /// </summary>
        public DefineHole(DefineHole defhole)
        {
            hole_id = defhole.hole_id;
            hole_name = defhole.hole_name;
            hole_comment = defhole.hole_comment;
            hole_color = defhole.hole_color;
            hole_def_group = defhole.hole_def_group;
            // The setter attaches the change handler before the copies are added, and each Add
            // then marks the hole dirty; the reset below clears that. Each step is a new
            // DefineStep object, so the two holes do not share step items.
            hole_step = new ObservableCollection<DefineStep>();
            foreach (DefineStep step in defhole.hole_step)
            {
                hole_step.Add(new DefineStep(step));
            }
            IsVisible = defhole.IsVisible;
            IsOpLibUpdated = defhole.IsOpLibUpdated;
            ResetPropertyIsDirty();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // These three are view or derived state, so they must not count as edits.
            if (propertyName != "IsVisible" && propertyName != "IsOpLibUpdated" && propertyName != "HoleStepCount")
                IsDirty = true;
        }

        private int _hole_id = 1;
        public int hole_id { get => _hole_id; set { if (_hole_id != value) { _hole_id = value; OnPropertyChanged("hole_id"); } } }

        private string _hole_name;
        /// <summary>
        /// 穴名(%stepN.diam%等の置換文字を含む)
        /// </summary>
        public string hole_name { get => _hole_name; set { if (_hole_name != value) { _hole_name = value; OnPropertyChanged("hole_name"); } } }

        private string _hole_comment;
        public string hole_comment { get => _hole_comment; set { if (_hole_comment != value) { _hole_comment = value; OnPropertyChanged("hole_comment"); } } }

        private int _hole_color;
        /// <summary>
        /// 色番号(パレット)
        /// </summary>
        public int hole_color { get => _hole_color; set { if (_hole_color != value) { _hole_color = value; OnPropertyChanged("hole_color"); } } }

        private string _hole_def_group;
        /// <summary>
        /// グループ名
        /// </summary>
        public string hole_def_group { get => _hole_def_group; set { if (_hole_def_group != value) { _hole_def_group = value; OnPropertyChanged("hole_def_group"); } } }

        /// <summary>
        /// This initial collection gets no CollectionChanged handler; only a collection assigned
        /// through the setter does, which is why both constructors assign hole_step.
        /// </summary>
        private ObservableCollection<DefineStep> _hole_step = new ObservableCollection<DefineStep>();
        public ObservableCollection<DefineStep> hole_step
        {
            get => _hole_step;
            set
            {
                if (_hole_step != value)
                {
                    _hole_step = value;
                    // 段の追加・削除も編集として扱う
                    _hole_step.CollectionChanged += (s, e) => { IsDirty = true; OnPropertyChanged("HoleStepCount"); };
                    OnPropertyChanged("hole_step");
                    OnPropertyChanged("HoleStepCount");
                }
            }
        }

        /// <summary>
        /// 段数
        /// </summary>
        [JsonIgnore]
        public int HoleStepCount => hole_step.Count;

        private bool _IsVisible = true;
        /// <summary>
        /// 一覧に表示する(グループの表示に従う)
        /// </summary>
        [JsonIgnore]
        public bool IsVisible { get => _IsVisible; set { if (_IsVisible != value) { _IsVisible = value; OnPropertyChanged("IsVisible"); } } }

        private bool _IsOpLibUpdated;
        [JsonIgnore]
        public bool IsOpLibUpdated { get => _IsOpLibUpdated; set { if (_IsOpLibUpdated != value) { _IsOpLibUpdated = value; OnPropertyChanged("IsOpLibUpdated"); } } }

        private bool _IsDirty;
        [JsonIgnore]
        public bool IsDirty
        {
            get
            {
                // Reading the flag pulls in any dirty step and leaves _IsDirty true until
                // ResetPropertyIsDirty. One dirty step therefore keeps the hole dirty even after
                // that step alone is reset.
                CheckPropertyIsDirty();
                return _IsDirty;
            }
            // The setter raises no PropertyChanged, so bindings to IsDirty do not refresh by
            // themselves.
            set => _IsDirty = value;
        }

        #region Check & Reset Function
        /// <summary>
        /// 段のOpライブラリ更新を集める(毎回計算し直す)
        /// </summary>
        public bool CheckPropertyIsOpLibUpdated()
        {
            // Every step is checked without stopping at the first hit. For steps returning false,
            // true, false the result is true, and IsOpLibUpdated becomes true.
            bool updated = false;
            foreach (DefineStep step in hole_step)
            {
                if (step.CheckPropertyIsOpLibUpdated())
                    updated = true;
            }
            IsOpLibUpdated = updated;
            return updated;
        }

        public bool CheckPropertyIsDirty()
        {
            foreach (DefineStep step in hole_step)
            {
                if (step.CheckPropertyIsDirty())
                    _IsDirty = true;
            }
            return _IsDirty;
        }

        public void ResetPropertyIsDirty()
        {
            foreach (DefineStep step in hole_step)
            {
                step.ResetPropertyIsDirty();
            }
            // Resetting the steps first and then this flag clears the whole hole in one call.
            IsDirty = false;
        }
        #endregion
    }
}
