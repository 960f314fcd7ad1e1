/*
 * Holds the state of the hole-standard settings view: the path of the loaded standards file, the
 * name derived from that path, the parsed StandardItem list and the selected item. It also holds
 * fixed lookup tables that map enum values to their descriptions. Dirty state has two sources:
 * setters of path, name and item list set IsDirty directly, and CheckPropertyIsDirty latches it
 * when the selected item or any list item reports a change. Both constructors end with
 * ResetPropertyIsDirty, which clears every item and then the view model.
 */
using QuaraRia.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace QuaraRia.ViewModels
{
    public class SettingHoleStandardViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name when no argument is given; the setters here
        /// pass their names explicitly.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _StandardFilePath = "";
        /// <summary>
        /// 使用支援資料的路徑
        /// </summary>
        public string StandardFilePath
        {
            get { return _StandardFilePath; }
            set
            {
                // Nothing is compared, so every assignment notifies and dirties the view model,
                // even when the value is the same.
                _StandardFilePath = value;
                OnPropertyChanged("StandardFilePath");

                // Keeps the name in step with the path; for example, a path ending in a folder
                // separator and "std.json" gives "std.json", and "" gives "".
                StandardFileName = Path.GetFileName(StandardFilePath);
                IsDirty = true;
            }
        }

        private string _StandardFileName = "";
        /// <summary>
        /// 使用支援資料的檔名
        /// </summary>
        public string StandardFileName
        {
            get { return _StandardFileName; }
            set
            {
                _StandardFileName = value;
                OnPropertyChanged("StandardFileName");
                IsDirty = true;
            }
        }

        private ObservableCollection<StandardItem> _HoleStandardItems = new ObservableCollection<StandardItem>();
        /// <summary>
        /// 使用支援資料內解析的標準項目
        /// </summary>
        public ObservableCollection<StandardItem> HoleStandardItems
        {
            get { return _HoleStandardItems; }
            set
            {
                // Replacing the collection dirties the view model; edits inside the items are
                // found only by CheckPropertyIsDirty.
                _HoleStandardItems = value;
                OnPropertyChanged("HoleStandardItems");
                IsDirty = true;
            }
        }

        private StandardItem _SelectStd = new StandardItem();
        /// <summary>
        /// 所選的標準項目
        /// </summary>
        public StandardItem SelectStd
        {
            get { return _SelectStd; }
            set
            {
                // Changing the selection does not set IsDirty; only edits inside the selected item
                // count, through CheckPropertyIsDirty.
                _SelectStd = value;
                OnPropertyChanged("SelectStd");
            }
        }

        /// <summary>
        /// Filled by the constructors with one entry per EnumStdType value.
        /// </summary>
        private Dictionary<EnumStdType, string> _DicStdType = new Dictionary<EnumStdType, string>();
        /// <summary>
        /// 標準管理的類型字典
        /// </summary>
        public Dictionary<EnumStdType, string> DicStdType
        {
            get { return _DicStdType; }
            set
            {
                _DicStdType = value;
                OnPropertyChanged("DicStdType");
            }
        }

        /// <summary>
        /// 標準管理的形式字典
        /// </summary>
        public Dictionary<EnumStdStyle, string> DicStdStyleA { get; } = new Dictionary<EnumStdStyle, string>()
        {
            {EnumStdStyle.None, EnumConvertHelper.GetEnumDescriptionFromInt<EnumStdStyle>((int)EnumStdStyle.None)},
            {EnumStdStyle.Table, EnumConvertHelper.GetEnumDescriptionFromInt<EnumStdStyle>((int)EnumStdStyle.Table)},
            {EnumStdStyle.FixValue, EnumConvertHelper.GetEnumDescriptionFromInt<EnumStdStyle>((int)EnumStdStyle.FixValue)},
            {EnumStdStyle.DiamRate, EnumConvertHelper.GetEnumDescriptionFromInt<EnumStdStyle>((int)EnumStdStyle.DiamRate)},
        };

        /// <summary>
        /// 引用資料的形式字典
        /// </summary>
        public Dictionary<EnumStdStyle, string> DicStdStyleB { get; } = new Dictionary<EnumStdStyle, string>()
        {
            {EnumStdStyle.None, EnumConvertHelper.GetEnumDescriptionFromInt<EnumStdStyle>((int)EnumStdStyle.None)},
            {EnumStdStyle.Table, EnumConvertHelper.GetEnumDescriptionFromInt<EnumStdStyle>((int)EnumStdStyle.Table)},
        };

        /// <summary>
        /// 攻牙的引牙類型字典
        /// </summary>
        public Dictionary<int, string> DicTapLeadType { get; } = new Dictionary<int, string>()
        {
            {(int)EnumTapLeadType.UnComplete, EnumConvertHelper.GetEnumDescriptionFromInt<EnumTapLeadType>((int)EnumTapLeadType.UnComplete)},
            {(int)EnumTapLeadType.SF, EnumConvertHelper.GetEnumDescriptionFromInt<EnumTapLeadType>((int)EnumTapLeadType.SF)},
            {(int)EnumTapLeadType.NSF, EnumConvertHelper.GetEnumDescriptionFromInt<EnumTapLeadType>((int)EnumTapLeadType.NSF)}
        };

        /// <summary>
        /// 標準詢問端的區分判斷
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Create Setting Standard
        /// </summary>
        public SettingHoleStandardViewModel()
        {
            // These setters set IsDirty, so the reset at the end is needed for a new instance to
            // start clean.
            StandardFilePath = "";
            StandardFileName = "";
            SelectStd = new StandardItem();
            HoleStandardItems = new ObservableCollection<StandardItem>();
            foreach (var item in System.Enum.GetValues(typeof(EnumStdType)))
            {
                // Each key maps to the text returned by
                // EnumConvertHelper.GetEnumDescriptionFromInt.
                DicStdType.Add((EnumStdType)item, EnumConvertHelper.GetEnumDescriptionFromInt<EnumStdType>((int)item));
            }

            ResetPropertyIsDirty();
        }

        /// <summary>
        /// 以深層備份建立 Setting Hole Standard 的方式
        /// </summary>
        /// <param name="standardVM"></param>
        public SettingHoleStandardViewModel(SettingHoleStandardViewModel standardVM)
        {
            // StandardFilePath also derives StandardFileName, and the next line then overwrites it
            // with the source's stored name.
            StandardFilePath = standardVM.StandardFilePath;
            StandardFileName = standardVM.StandardFileName;
            // A separate copy of the selected item, so it is not the same object as any element of
            // the copied HoleStandardItems.
            SelectStd = new StandardItem( standardVM.SelectStd );
            HoleStandardItems = new ObservableCollection<StandardItem>( );
            foreach (StandardItem item in standardVM.HoleStandardItems)
            {
                StandardItem tmp = new StandardItem(item);
                HoleStandardItems.Add(tmp);
            }
            // The type table is rebuilt rather than copied; the instance starts with an empty
            // dictionary, so Add cannot meet an existing key.
            foreach (var item in System.Enum.GetValues(typeof(EnumStdType)))
            {
                DicStdType.Add((EnumStdType)item, EnumConvertHelper.GetEnumDescriptionFromInt<EnumStdType>((int)item));
            }

            ResetPropertyIsDirty();
        }

        #region Check & Reset Function

        /// <summary>
        /// Check if the property has changed and set its value.
        /// </summary>
        public bool CheckPropertyIsDirty()
        {
            // IsDirty is a plain auto-property, so callers must run this check to fold in item
            // changes; it only ever sets the flag to true.
            if (SelectStd.CheckPropertyIsDirty())
                IsDirty = true;
            foreach (StandardItem hsItem in HoleStandardItems)
            {
                if (hsItem.CheckPropertyIsDirty())
                    IsDirty = true;
            }

            return IsDirty;
        }

        /// <summary>
        /// Reset Standard's Property  Is Dirty
        /// </summary>
        public void ResetPropertyIsDirty()
        {
            // Items are reset first, so the next CheckPropertyIsDirty does not immediately latch
            // the flag again.
            SelectStd.ResetPropertyIsDirty();
            foreach (StandardItem item in HoleStandardItems)
            {
                item.ResetPropertyIsDirty();
            }
            IsDirty = false;
        }
        #endregion
    }
}
