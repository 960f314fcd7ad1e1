/*
 * Holds the backup and migration page state: source and destination folders plus a mode flag. Each
 * property raises PropertyChanged only when its value changes. The class keeps no dirty flag. The
 * copy constructor writes the backing fields directly, so building a copy raises no notifications.
 */
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// バックアップ・移行ページの状態(フォルダは末尾\)
    /// </summary>
    public class SettingMigrationViewModel : INotifyPropertyChanged
    {
        public SettingMigrationViewModel()
        {
        }

        /// <summary>
        /// Gives an independent instance holding the same three values. Strings and bools carry no
        /// shared state, so later edits on either side do not reach the other.
        /// </summary>
        public SettingMigrationViewModel(SettingMigrationViewModel migVM)
        {
            _SourceDirectry = migVM.SourceDirectry;
            _DestinationDirectry = migVM.DestinationDirectry;
            _bBackupMode = migVM.bBackupMode;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _SourceDirectry = "";
        public string SourceDirectry { get => _SourceDirectry; set { if (_SourceDirectry != value) { _SourceDirectry = value; OnPropertyChanged("SourceDirectry"); } } }

        private string _DestinationDirectry = "";
        public string DestinationDirectry { get => _DestinationDirectry; set { if (_DestinationDirectry != value) { _DestinationDirectry = value; OnPropertyChanged("DestinationDirectry"); } } }

        /// <summary>
        /// A new instance starts in backup mode.
        /// </summary>
        private bool _bBackupMode = true;
        /// <summary>
        /// true: バックアップ、false: 移行
        /// </summary>
        public bool bBackupMode { get => _bBackupMode; set { if (_bBackupMode != value) { _bBackupMode = value; OnPropertyChanged("bBackupMode"); } } }
    }
}
