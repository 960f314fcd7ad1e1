/*
 * Represents one named group of hole definitions and raises change notification for each property
 * it changes. Only the id and name are written to JSON. The visibility and deletable flags are
 * screen state and start as true when loaded. The copy constructor copies all four properties.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴形状定義のグループ(*.hldefのHoleDefGroup)。id 0 は既定のグループ
    /// </summary>
    public class HoleDefGroup : INotifyPropertyChanged
    {
        public HoleDefGroup()
        {
        }

        public HoleDefGroup(HoleDefGroup group)
        {
            hole_group_id = group.hole_group_id;
            hole_group_name = group.hole_group_name;
            IsVisibleGroup = group.IsVisibleGroup;
            IsDeletableGroup = group.IsDeletableGroup;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private int _hole_group_id;
        /// <summary>
        /// Setters compare first, so assigning the same value raises no event. Each setter passes
        /// the property's name as a literal string, which must be kept in step with any rename.
        /// </summary>
        public int hole_group_id { get => _hole_group_id; set { if (_hole_group_id != value) { _hole_group_id = value; OnPropertyChanged("hole_group_id"); } } }

        private string _hole_group_name;
        public string hole_group_name { get => _hole_group_name; set { if (_hole_group_name != value) { _hole_group_name = value; OnPropertyChanged("hole_group_name"); } } }

        private bool _IsVisibleGroup = true;
        /// <summary>
        /// 一覧に表示するグループ
        /// </summary>
        [JsonIgnore]
        public bool IsVisibleGroup { get => _IsVisibleGroup; set { if (_IsVisibleGroup != value) { _IsVisibleGroup = value; OnPropertyChanged("IsVisibleGroup"); } } }

        private bool _IsDeletableGroup = true;
        /// <summary>
        /// 既定のグループと、穴形状定義が使っているグループは削除できない
        /// </summary>
        [JsonIgnore]
        public bool IsDeletableGroup { get => _IsDeletableGroup; set { if (_IsDeletableGroup != value) { _IsDeletableGroup = value; OnPropertyChanged("IsDeletableGroup"); } } }

        /// <summary>
        /// Lets a list or combo box that shows the object directly display its name.
        /// </summary>
        public override string ToString() => hole_group_name;
    }
}
