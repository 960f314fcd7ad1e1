/*
 * Holds one hole-standard entry. The type and style are stored as enum names with typed enum views
 * over them, alongside numeric and boolean parameters and a table of StandardValue rows. Every
 * setter notifies only on a change and marks the item dirty, except for the display flags
 * IsVisible and IsEditableStd. Adding or removing rows also marks it dirty. CheckPropertyIsDirty
 * folds in the rows' own flags, and both constructors end by clearing the flags their assignments
 * set.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴規格定義(*.hldefのHoleStandardItems)。std_type/std_styleはEnumStdType/EnumStdStyleの名前
    /// </summary>
    public class StandardItem : INotifyPropertyChanged
    {
        public StandardItem()
        {
            std_type = EnumStdType.DRILL.ToString();
            std_style = EnumStdStyle.None.ToString();
            // Assigning a new collection here attaches the row-change handler in the setter.
            std_table_val = new ObservableCollection<StandardValue>();
            // The setters above mark the item dirty, so the new item is reset to clean.
            ResetPropertyIsDirty();
        }

        /// <summary>
        /// Deep Copy Create Standard Item
        /// </summary>
        public StandardItem(StandardItem stditem)
        {
            std_id = stditem.std_id;
            std_name = stditem.std_name;
            std_type = stditem.std_type;
            std_style = stditem.std_style;
            std_bool_para0 = stditem.std_bool_para0;
            std_bool_para1 = stditem.std_bool_para1;
            std_int_para1 = stditem.std_int_para1;
            std_double_para1 = stditem.std_double_para1;
            std_const_val = stditem.std_const_val;
            // Rows are added after the collection is assigned, so each Add fires the dirty
            // handler; the reset at the end clears that.
            std_table_val = new ObservableCollection<StandardValue>();
            foreach (StandardValue val in stditem.std_table_val)
            {
                // Each row becomes a new StandardValue built from the source row.
                std_table_val.Add(new StandardValue(val));
            }
            IsVisible = stditem.IsVisible;
            IsEditableStd = stditem.IsEditableStd;
            ResetPropertyIsDirty();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // 表示用の項目は編集扱いしない
            if (propertyName != "IsVisible" && propertyName != "IsEditableStd")
                IsDirty = true;
        }

        private int _std_id;
        public int std_id { get => _std_id; set { if (_std_id != value) { _std_id = value; OnPropertyChanged("std_id"); } } }

        private string _std_name;
        public string std_name { get => _std_name; set { if (_std_name != value) { _std_name = value; OnPropertyChanged("std_name"); } } }

        private string _std_type;
        public string std_type
        {
            get => _std_type;
            // std_enum_type is notified too because it is computed from std_type, and each
            // notification marks the item dirty.
            set { if (_std_type != value) { _std_type = value; OnPropertyChanged("std_type"); OnPropertyChanged("std_enum_type"); } }
        }

        private string _std_style;
        public string std_style
        {
            get => _std_style;
            set { if (_std_style != value) { _std_style = value; OnPropertyChanged("std_style"); OnPropertyChanged("std_enum_style"); } }
        }

        /// <summary>
        /// std_typeの列挙値
        /// </summary>
        [JsonIgnore]
        public EnumStdType std_enum_type
        {
            // An unparsable or null name leaves the out value at the enum's zero value, which is
            // returned.
            get { Enum.TryParse(std_type, out EnumStdType type); return type; }
            // Writes go through std_type, so the stored name and both notifications stay in step.
            set => std_type = value.ToString();
        }

        /// <summary>
        /// std_styleの列挙値(読めない名前はNone)
        /// </summary>
        [JsonIgnore]
        public EnumStdStyle std_enum_style
        {
            get { Enum.TryParse(std_style, out EnumStdStyle style); return style; }
            set => std_style = value.ToString();
        }

        private bool _std_bool_para0;
        /// <summary>
        /// ドリル: 先端補正、タップ: ねじ切り(true)かタップ(false)
        /// </summary>
        public bool std_bool_para0 { get => _std_bool_para0; set { if (_std_bool_para0 != value) { _std_bool_para0 = value; OnPropertyChanged("std_bool_para0"); } } }

        private bool _std_bool_para1;
        /// <summary>
        /// 面取り: 下穴径を基準にする(false: 仕上げ径)
        /// </summary>
        public bool std_bool_para1 { get => _std_bool_para1; set { if (_std_bool_para1 != value) { _std_bool_para1 = value; OnPropertyChanged("std_bool_para1"); } } }

        private int _std_int_para1;
        /// <summary>
        /// タップのリードの求め方(EnumTapLeadType)
        /// </summary>
        public int std_int_para1 { get => _std_int_para1; set { if (_std_int_para1 != value) { _std_int_para1 = value; OnPropertyChanged("std_int_para1"); } } }

        private double _std_double_para1;
        /// <summary>
        /// タップのリード比率
        /// </summary>
        public double std_double_para1 { get => _std_double_para1; set { if (_std_double_para1 != value) { _std_double_para1 = value; OnPropertyChanged("std_double_para1"); } } }

        private double _std_const_val;
        /// <summary>
        /// 固定値、または穴直径に掛ける比率
        /// </summary>
        public double std_const_val { get => _std_const_val; set { if (_std_const_val != value) { _std_const_val = value; OnPropertyChanged("std_const_val"); } } }

        private ObservableCollection<StandardValue> _std_table_val = new ObservableCollection<StandardValue>();
        public ObservableCollection<StandardValue> std_table_val
        {
            get => _std_table_val;
            set
            {
                // Only a different instance is stored and hooked; assigning the same collection
                // again changes nothing.
                if (_std_table_val != value)
                {
                    _std_table_val = value;
                    // 行の追加・削除も編集として扱う
                    _std_table_val.CollectionChanged += (s, e) => IsDirty = true;
                    // Replacing the collection also marks the item dirty through
                    // OnPropertyChanged.
                    OnPropertyChanged("std_table_val");
                }
            }
        }

        private bool _IsVisible = true;
        /// <summary>
        /// Display state only: excluded from JSON and from dirty marking.
        /// </summary>
        [JsonIgnore]
        public bool IsVisible { get => _IsVisible; set { if (_IsVisible != value) { _IsVisible = value; OnPropertyChanged("IsVisible"); } } }

        private bool _IsEditableStd = true;
        /// <summary>
        /// 穴形状定義から参照されていなければ種類を変更できる
        /// </summary>
        [JsonIgnore]
        public bool IsEditableStd { get => _IsEditableStd; set { if (_IsEditableStd != value) { _IsEditableStd = value; OnPropertyChanged("IsEditableStd"); } } }

        [JsonIgnore]
        public bool IsDirty { get; set; }

        #region Check & Reset Function
        /// <summary>
        /// The rows' flags are folded into the sticky IsDirty, which stays true until
        /// ResetPropertyIsDirty.
        /// </summary>
        public bool CheckPropertyIsDirty()
        {
            foreach (StandardValue val in std_table_val)
            {
                if (val.IsDirty)
                    IsDirty = true;
            }
            return IsDirty;
        }

        /// <summary>
        /// Rows keep their own flags, so they are cleared here along with this item's flag.
        /// </summary>
        public void ResetPropertyIsDirty()
        {
            foreach (StandardValue val in std_table_val)
            {
                val.IsDirty = false;
            }
            IsDirty = false;
        }
        #endregion
    }
}
