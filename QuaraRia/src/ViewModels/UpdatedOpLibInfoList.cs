/*
 * Holds, in a bindable collection, the updated operation library references that the dialog lists.
 */
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 更新されたOpライブラリ一覧ダイアログのモデル
    /// </summary>
    public class UpdatedOpLibInfoList : NotifyViewModelBase
    {
        public ObservableCollection<UpdatedOpLibInfo> UpdatedOpLibList { get; } = new ObservableCollection<UpdatedOpLibInfo>();
    }
}
