/*
 * Swaps two items by index through the indexer, so observers get two replace notifications; an
 * index out of range throws.
 */
using System.Collections.ObjectModel;

namespace QuaraRia.Models
{
	public static class ObservableCollectionExtensions
	{
		public static void Swap<T>(this ObservableCollection<T> collection, int index1, int index2)
		{
			T temp = collection[index1];
			collection[index1] = collection[index2];
			collection[index2] = temp;
		}
	}
}
