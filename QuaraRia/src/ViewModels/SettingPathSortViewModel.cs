/*
 * Holds the path-sort settings stored as JSON: an overall priority, the order of cycle and
 * tool-type descriptions, and the drill and mill sort criteria. ReadSettings loads into a
 * temporary instance or builds defaults, then CopyFrom copies that into this instance;
 * WriteSettings exports this instance. Every collection assigned through a property gets a dirty
 * handler from Track, and criteria carry their own flags. Both reading and writing end by clearing
 * all flags.
 */
using Newtonsoft.Json;
using QuaraRia.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// ツールパスの並び替え条件(*.srtdef、JSON)
    /// </summary>
    public class SettingPathSortViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 全体の並び順: 1 工具優先、2 ソリッド・平面優先、3 ソリッド・平面・穴グループ優先
        /// </summary>
        public enum PathSortPriorityType
        {
            PsPriority1 = 1,
            PsPriority2 = 2,
            PsPriority3 = 3,
        }

        public SettingPathSortViewModel()
        {
        }

        /// <summary>
        /// Copies the settings and the JsonIgnore file path, then clears the flags that CopyFrom's
        /// assignments set.
        /// </summary>
        public SettingPathSortViewModel(SettingPathSortViewModel sortVM)
        {
            CopyFrom(sortVM);
            PathSortFilePath = sortVM.PathSortFilePath;
            ResetPropertyIsDirty();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 並び替え定義ファイルのパス
        /// </summary>
        [JsonIgnore]
        public string PathSortFilePath { get; set; } = "";

        /// <summary>
        /// Mastercamのメジャーバージョン
        /// </summary>
        public int Version { get; set; }

        private PathSortPriorityType _PathSortPriority = PathSortPriorityType.PsPriority1;
        public PathSortPriorityType PathSortPriority
        {
            get => _PathSortPriority;
            set { if (_PathSortPriority != value) { _PathSortPriority = value; OnPropertyChanged("PathSortPriority"); IsDirty = true; } }
        }

        /// <summary>
        /// 加工方法の並び(EnumCycleTypeの説明文)
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public ObservableCollection<string> CycleItems { get => _CycleItems; set => _CycleItems = Track(value); }
        /// <summary>
        /// All four collection properties use ObjectCreationHandling.Replace. Json.NET therefore
        /// builds a new collection and passes it to the setter instead of adding into this default
        /// one, which routes deserialised lists through Track.
        /// </summary>
        private ObservableCollection<string> _CycleItems = new ObservableCollection<string>();

        /// <summary>
        /// 工具タイプの並び(MCToolTypeの説明文)
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public ObservableCollection<string> TlTypeItems { get => _TlTypeItems; set => _TlTypeItems = Track(value); }
        private ObservableCollection<string> _TlTypeItems = new ObservableCollection<string>();

        /// <summary>
        /// ドリルサイクルの並び替え条件
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public ObservableCollection<PathSortCriteria> CriteriaDrillItems { get => _CriteriaDrillItems; set => _CriteriaDrillItems = Track(value); }
        private ObservableCollection<PathSortCriteria> _CriteriaDrillItems = new ObservableCollection<PathSortCriteria>();

        /// <summary>
        /// ミルサイクルの並び替え条件
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public ObservableCollection<PathSortCriteria> CriteriaMillItems { get => _CriteriaMillItems; set => _CriteriaMillItems = Track(value); }
        private ObservableCollection<PathSortCriteria> _CriteriaMillItems = new ObservableCollection<PathSortCriteria>();

        [JsonIgnore]
        public bool IsDirty { get; set; }

        // 並びの入れ替えも編集として扱う
        private ObservableCollection<T> Track<T>(ObservableCollection<T> items)
        {
            // Only the assigned instance gets a handler. Assigning a collection counts as an edit,
            // so code that loads settings clears the flags afterwards.
            items.CollectionChanged += (s, e) => IsDirty = true;
            IsDirty = true;
            return items;
        }

        /// <summary>
        /// Reads PathSortFilePath; a missing or unreadable file gives the default order (every cycle
        /// and tool type in enum order, tool diameter then depth, ascending).
        /// </summary>
        public void ReadSettings()
        {
            // The file is deserialised into a separate instance first, so this instance changes
            // only through CopyFrom.
            SettingPathSortViewModel read = null;
            if (!GCDrillImportJson.ImpJsonGeneric(PathSortFilePath, ref read) || read == null)
            {
                read = new SettingPathSortViewModel();
                read.CycleItems = Descriptions(typeof(EnumCycleType));
                read.TlTypeItems = Descriptions(typeof(MCToolType));
                // Drill default: tool diameter, then hole depth, both ascending. Mill default:
                // tool diameter ascending, then start height descending.
                read.CriteriaDrillItems = new ObservableCollection<PathSortCriteria> { new PathSortCriteria("ToolDiam", false), new PathSortCriteria("HoleDepth", false) };
                read.CriteriaMillItems = new ObservableCollection<PathSortCriteria> { new PathSortCriteria("ToolDiam", false), new PathSortCriteria("StartHeight", true) };
            }
            // CopyFrom leaves PathSortFilePath alone, so reading keeps the path it read from.
            CopyFrom(read);
            ResetPropertyIsDirty();
        }

        public void WriteSettings()
        {
            // PathSortFilePath is JsonIgnore, so the file does not record its own path. The flags
            // are cleared after the export call.
            GCDrillExportJson.ExpJsonGeneric(PathSortFilePath, this);
            ResetPropertyIsDirty();
        }

        private static ObservableCollection<string> Descriptions(Type enumType)
        {
            // The public static fields of an enum type are its members. Members without a
            // DescriptionAttribute are dropped, so the lists hold description text, not names.
            return new ObservableCollection<string>(enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => f.GetCustomAttribute<DescriptionAttribute>()?.Description).Where(d => d != null));
        }

        private void CopyFrom(SettingPathSortViewModel src)
        {
            Version = src.Version;
            // This goes through the setter, so a differing priority raises PropertyChanged and
            // marks the instance dirty.
            PathSortPriority = src.PathSortPriority;
            CycleItems = new ObservableCollection<string>(src.CycleItems);
            TlTypeItems = new ObservableCollection<string>(src.TlTypeItems);
            // Criteria are rebuilt from OrderType and Descent, so edits to them do not reach the
            // source. Each new criterion starts dirty from its constructor.
            CriteriaDrillItems = new ObservableCollection<PathSortCriteria>(src.CriteriaDrillItems.Select(c => new PathSortCriteria(c.OrderType, c.Descent)));
            CriteriaMillItems = new ObservableCollection<PathSortCriteria>(src.CriteriaMillItems.Select(c => new PathSortCriteria(c.OrderType, c.Descent)));
            // The collection setters raise no notification, so bindings are told here.
            OnPropertyChanged("CycleItems");
            OnPropertyChanged("TlTypeItems");
            OnPropertyChanged("CriteriaDrillItems");
            OnPropertyChanged("CriteriaMillItems");
        }

        #region Check & Reset Function
        public bool CheckPropertyIsDirty()
        {
            // Criteria flags are folded into the sticky IsDirty; the string lists rely on their
            // Track handlers.
            if (CriteriaDrillItems.Any(c => c.IsDirty) || CriteriaMillItems.Any(c => c.IsDirty))
                IsDirty = true;
            return IsDirty;
        }

        public void ResetPropertyIsDirty()
        {
            // Clears the flags set on criteria by their constructors and edits, then this
            // instance's own flag.
            foreach (PathSortCriteria c in CriteriaDrillItems.Concat(CriteriaMillItems))
                c.IsDirty = false;
            IsDirty = false;
        }
        #endregion
    }
}
