/*
 * Keeps the ordered operations to create; an operation's SortedTpId is its index in OperationList.
 */
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 作成する工程の並び（SortedTpId は並びの位置）
    /// </summary>
    public class TpOperationList
    {
        public ObservableCollection<TpOperationAssign> OperationList { get; set; } = new ObservableCollection<TpOperationAssign>();
    }
}
