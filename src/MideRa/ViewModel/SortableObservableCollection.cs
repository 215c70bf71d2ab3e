/*
 * An observable collection whose bulk add and in-place sort raise one Reset notification instead
 * of one event per change. A flag silences OnCollectionChanged while items are added or swapped.
 * The flag is cleared before the Reset is sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace MideRa.ViewModel
{
	public class SortableObservableCollection<T> : ObservableCollection<T>
	{
		bool _suppressNotification;

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (_suppressNotification == false)
				base.OnCollectionChanged(e);
		}

		public void AddRange(IEnumerable<T> list)
		{
			if (list == null)
				throw new ArgumentNullException("list");

			_suppressNotification = true;

			foreach (T item in list)
			{
				Add(item);
			}
			_suppressNotification = false;
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void Sort(Comparison<T> comparison)
		{
			// An empty list is left unchanged and raises no event.
			if (Count > 0)
			{
				_suppressNotification = true;
				Quicksort(comparison);
				_suppressNotification = false;
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}

		void Quicksort(Comparison<T> comparison)
		{
			Quicksort(comparison, 0, Count - 1);
		}

		void Quicksort(Comparison<T> comparison, int left, int right)
		{
			int lft, rgt;
			lft = left; rgt = right;
			T pivot;
			// Splits the range around its middle element and swaps items that sit on the wrong
			// side. For [3,1,2] the pivot is 1, so 3 and 1 swap, and the right part [3,2] is then
			// sorted to give [1,2,3]. Equal items may change order.
			pivot = this[(left + right) / 2];

			do
			{
				while (comparison.Invoke(this[lft], pivot) < 0)
					lft++;
				while (comparison.Invoke(this[rgt], pivot) > 0)
					rgt--;
				if (lft <= rgt)
				{
					if (lft < rgt)
					{
						T tmp;
						tmp = this[lft];
						this[lft] = this[rgt];
						this[rgt] = tmp;
					}
					lft++;
					rgt--;
				}
			} while (lft <= rgt);
			if (left < rgt)
				Quicksort(comparison, left, rgt);
			if (lft < right)
				Quicksort(comparison, lft, right);
		}
	}
}
