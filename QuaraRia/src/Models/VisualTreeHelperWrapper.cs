/*
 * Static helpers that walk the WPF visual tree with VisualTreeHelper, upward to ancestors or
 * downward to descendants, and match by type so derived types also count.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace QuaraRia.Models
{
	public static class VisualTreeHelperWrapper
	{
		/// <summary>
		/// Starts at the parent, so child itself is never returned, and recurses until a T is found
		/// or the root gives null.
		/// </summary>
		public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
		{
			var parentObject = VisualTreeHelper.GetParent(child);

			if (null == parentObject) return null;

			var parent = parentObject as T;
			return parent ?? FindVisualParent<T>(parentObject);
		}

		/// <summary>
		/// Unlike FindVisualParent, tests depObj itself before moving up through each parent.
		/// </summary>
		public static T FindAncestor<T>(this DependencyObject depObj) where T : DependencyObject
		{
			while (depObj != null)
			{
				var target = depObj as T;
				if (target != null)
				{
					return target;
				}

				depObj = VisualTreeHelper.GetParent(depObj);
			}

			return null;
		}

		/// <summary>
		/// Lazily yields each ancestor from the direct parent up to the root, leaving out depObj; a
		/// null start yields nothing.
		/// </summary>
		public static IEnumerable<DependencyObject> FindAncestors(this DependencyObject depObj)
		{
			if (depObj == null)
			{
				yield break;
			}

			depObj = VisualTreeHelper.GetParent(depObj);
			while (depObj != null)
			{
				yield return depObj;
				depObj = VisualTreeHelper.GetParent(depObj);
			}
		}

		/// <summary>
		/// Depth-first: each child is tested before its own subtree, so a match deep under an
		/// earlier child wins over a later direct child.
		/// </summary>
		public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
		{
			if (parent == null)
			{
				return null;
			}

			var count = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < count; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);

				var target = child as T;
				if (target != null)
				{
					return target;
				}

				var target2 = FindVisualChild<T>(child);
				if (target2 != null)
				{
					return target2;
				}
			}
			return null;
		}
		/// <summary>
		/// Lazily yields all T descendants in the same depth-first order, including matches nested
		/// inside a matching child.
		/// </summary>
		public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
		{
			if (depObj == null) yield break;

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
			{
				var child = VisualTreeHelper.GetChild(depObj, i);

				if (child != null && child is T)
					yield return (T)child;

				foreach (T childOfChild in FindVisualChildren<T>(child))
					yield return childOfChild;
			}
		}
	}
}
