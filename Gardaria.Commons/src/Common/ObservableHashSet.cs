/*
 * Observable collection that silently ignores inserts of an item already present and replacements
 * that would duplicate an item held at another index.
 */
namespace Gardaria.Common
{
	using System;
	using System.Collections.ObjectModel;

	public class ObservableHashSet<T> : ObservableCollection<T>
	{
		protected override void InsertItem (int index, T item)
		{
			if (!base.Contains(item)) 
			{
				base.InsertItem (index, item);
			}
		}

		protected override void SetItem(int index, T item)
		{
			int i = base.IndexOf (item);
			if (i < 0 || i == index) 
			{
				base.SetItem (index, item);
			}
		}
	}
}
