/*
 * Holds the file and folder paths and the comment of the basic registration page, notifying
 * bindings on each change and setting IsDirty so the page can tell whether there is something to
 * save. Setters compare before storing, so re-entering the same text marks nothing as changed.
 */
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 基本登録の表示(ファイル名)と変更フラグ
    /// </summary>
    public class TopPageViewModel : INotifyPropertyChanged
    {
        public TopPageViewModel()
        {
        }

        public TopPageViewModel(TopPageViewModel topVM)
        {
            // Copies through the backing fields, so the new instance raises no PropertyChanged and
            // its IsDirty starts false even when the source's is true; all seven values are
            // strings, so the two instances stay independent.
            _HoleDefFile = topVM.HoleDefFile;
            _DefinitionComm = topVM.DefinitionComm;
            _MachineDefFile = topVM.MachineDefFile;
            _ToolLibFile = topVM.ToolLibFile;
            _OpLibFolder = topVM.OpLibFolder;
            _PathSortFile = topVM.PathSortFile;
            _HoleStdFile = topVM.HoleStdFile;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // The event is raised before the flag is set, so a handler that reads IsDirty during
            // the event still sees the earlier value.
            IsDirty = true;
        }

        private string _HoleDefFile;
        public string HoleDefFile { get => _HoleDefFile; set { if (_HoleDefFile != value) { _HoleDefFile = value; OnPropertyChanged("HoleDefFile"); } } }

        private string _DefinitionComm;
        public string DefinitionComm { get => _DefinitionComm; set { if (_DefinitionComm != value) { _DefinitionComm = value; OnPropertyChanged("DefinitionComm"); } } }

        private string _MachineDefFile;
        public string MachineDefFile { get => _MachineDefFile; set { if (_MachineDefFile != value) { _MachineDefFile = value; OnPropertyChanged("MachineDefFile"); } } }

        private string _ToolLibFile;
        public string ToolLibFile { get => _ToolLibFile; set { if (_ToolLibFile != value) { _ToolLibFile = value; OnPropertyChanged("ToolLibFile"); } } }

        private string _OpLibFolder;
        public string OpLibFolder { get => _OpLibFolder; set { if (_OpLibFolder != value) { _OpLibFolder = value; OnPropertyChanged("OpLibFolder"); } } }

        private string _PathSortFile;
        public string PathSortFile { get => _PathSortFile; set { if (_PathSortFile != value) { _PathSortFile = value; OnPropertyChanged("PathSortFile"); } } }

        private string _HoleStdFile;
        public string HoleStdFile { get => _HoleStdFile; set { if (_HoleStdFile != value) { _HoleStdFile = value; OnPropertyChanged("HoleStdFile"); } } }

        /// <summary>
        /// 未保存の変更がある
        /// </summary>
        public bool IsDirty { get; set; }
    }
}
