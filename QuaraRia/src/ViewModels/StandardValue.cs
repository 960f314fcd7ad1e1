/*
 * Holds one editable row of a hole standard table, raising PropertyChanged for each changed value
 * and marking the row dirty so callers can tell it has unsaved edits. Every setter compares before
 * storing, so assigning the current value raises nothing and leaves IsDirty as it was.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴規格テーブルの1行(val_idは1からの行番号)
    /// </summary>
    public class StandardValue : INotifyPropertyChanged
    {
        public StandardValue()
        {
        }

        /// <summary>
        /// Deep Copy Create Standard Value
        /// </summary>
        public StandardValue(StandardValue stdval)
        {
            // Writes the backing fields rather than the properties, so building a copy raises no
            // events and the copy starts with IsDirty false; every copied member is a number or a
            // string, so later edits to either row do not show in the other.
            _val_id = stdval.val_id;
            _diam = stdval.diam;
            _norm = stdval.norm;
            _diam_pre_drill = stdval.diam_pre_drill;
            _add_pre_drill = stdval.add_pre_drill;
            _center_depth = stdval.center_depth;
            _pitch = stdval.pitch;
            _cwidth = stdval.cwidth;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Set after every notified change and never cleared in this class, so it stays true
            // until a caller sets it false.
            IsDirty = true;
        }

        private int _val_id;
        public int val_id { get => _val_id; set { if (_val_id != value) { _val_id = value; OnPropertyChanged("val_id"); } } }

        private double _diam;
        /// <summary>
        /// 呼び径
        /// </summary>
        public double diam { get => _diam; set { if (_diam != value) { _diam = value; OnPropertyChanged("diam"); } } }

        private string _norm;
        /// <summary>
        /// 呼び名
        /// </summary>
        public string norm { get => _norm; set { if (_norm != value) { _norm = value; OnPropertyChanged("norm"); } } }

        private double _diam_pre_drill;
        public double diam_pre_drill { get => _diam_pre_drill; set { if (_diam_pre_drill != value) { _diam_pre_drill = value; OnPropertyChanged("diam_pre_drill"); } } }

        private double _add_pre_drill;
        public double add_pre_drill { get => _add_pre_drill; set { if (_add_pre_drill != value) { _add_pre_drill = value; OnPropertyChanged("add_pre_drill"); } } }

        private double _center_depth;
        public double center_depth { get => _center_depth; set { if (_center_depth != value) { _center_depth = value; OnPropertyChanged("center_depth"); } } }

        private double _pitch;
        public double pitch { get => _pitch; set { if (_pitch != value) { _pitch = value; OnPropertyChanged("pitch"); } } }

        private double _cwidth;
        public double cwidth { get => _cwidth; set { if (_cwidth != value) { _cwidth = value; OnPropertyChanged("cwidth"); } } }

        /// <summary>
        /// Left out of the JSON so a saved row does not carry the edit flag, and a row read back
        /// starts with it false.
        /// </summary>
        [JsonIgnore]
        public bool IsDirty { get; set; }
    }
}
