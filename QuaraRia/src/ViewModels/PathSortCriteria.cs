/*
 * Holds one sort key and its direction for path sorting. Each setter notifies only on a real
 * change and sets IsDirty. Nothing in this class clears that flag; SettingPathSortViewModel clears
 * it for its criteria. OrderName maps the three known keys to display labels and passes any other
 * key through unchanged.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 並び替え条件(OrderType: ToolDiam / HoleDepth / StartHeight)
    /// </summary>
    public class PathSortCriteria : INotifyPropertyChanged
    {
        public PathSortCriteria()
        {
        }

        /// <summary>
        /// Values go through the setters, so any orderType other than null leaves the new criterion
        /// dirty.
        /// </summary>
        public PathSortCriteria(string orderType, bool descent)
        {
            OrderType = orderType;
            Descent = descent;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            IsDirty = true;
        }

        private string _OrderType;
        public string OrderType { get => _OrderType; set { if (_OrderType != value) { _OrderType = value; OnPropertyChanged("OrderType"); } } }

        private bool _Descent;
        /// <summary>
        /// 降順
        /// </summary>
        public bool Descent { get => _Descent; set { if (_Descent != value) { _Descent = value; OnPropertyChanged("Descent"); } } }

        /// <summary>
        /// 表示名
        /// </summary>
        [JsonIgnore]
        public string OrderName
        {
            get
            {
                switch (OrderType)
                {
                    case "ToolDiam": return "工具径";
                    case "HoleDepth": return "穴深さ";
                    case "StartHeight": return "開始高さ";
                    // Unknown keys, including null, come back as the key itself.
                    default: return OrderType;
                }
            }
        }

        [JsonIgnore]
        public bool IsDirty { get; set; }
    }
}
