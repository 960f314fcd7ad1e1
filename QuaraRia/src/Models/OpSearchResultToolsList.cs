/*
 * Holds the tools found by a search in an observable list, so that bound views see items as they
 * are added or removed.
 */
using System.Collections.ObjectModel;

namespace QuaraRia.Models
{
    /// <summary>
    /// 一括置換用の工具検索結果
    /// </summary>
    public class OpSearchResultToolsList
    {
        public ObservableCollection<OpToolSearch> SearchToolsList { get; set; }

        public OpSearchResultToolsList()
        {
            SearchToolsList = new ObservableCollection<OpToolSearch>();
        }
    }
}
