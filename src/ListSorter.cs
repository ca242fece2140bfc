using System;

/// <summary>
/// 一覧の並び替え処理
/// Both sorts reorder an index array and are stable, so callers can chain passes: sort by the
/// weakest key first and by the main key last, and earlier passes break the ties of later ones.
/// isAscending false sorts from the largest key to the smallest (the lists show the highest
/// values first).
/// The two sorts read their keys differently, following their callers:
/// - BubbleSort: keys[k] belongs to indices[k] (the *Data.FirstSort passes rebuild the keys
///   through the current indices before each pass). Both arrays are permuted together.
/// - MergeSort: keys[n] belongs to item n, so the key of indices[k] is keys[indices[k]] (the
///   *ListSorter.DoSort passes fill the keys in item order). Only indices is permuted.
/// </summary>
public static class ListSorter
{
	/// <summary>
	/// Stable bubble sort of indices together with their parallel keys.
	/// </summary>
	public static void BubbleSort<T>(int[] indices, T[] keys, bool isAscending) where T : IComparable<T>
	{
		if (indices == null || keys == null)
		{
			return;
		}

		int length = Math.Min(indices.Length, keys.Length);
		for (int end = length - 1; end > 0; end--)
		{
			bool swapped = false;
			for (int k = 0; k < end; k++)
			{
				// Only a strictly wrong order is swapped, so equal keys keep their order.
				if (ComesBefore(keys[k + 1], keys[k], isAscending))
				{
					T key = keys[k];
					keys[k] = keys[k + 1];
					keys[k + 1] = key;

					int index = indices[k];
					indices[k] = indices[k + 1];
					indices[k + 1] = index;

					swapped = true;
				}
			}
			if (!swapped)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Stable merge sort of indices, each index looking up its key in keys.
	/// </summary>
	public static void MergeSort<T>(int[] indices, T[] keys, bool isAscending) where T : IComparable<T>
	{
		if (indices == null || keys == null || indices.Length < 2)
		{
			return;
		}

		int[] work = new int[indices.Length];
		MergeSort(indices, work, 0, indices.Length, keys, isAscending);
	}

	private static void MergeSort<T>(int[] indices, int[] work, int begin, int end, T[] keys, bool isAscending) where T : IComparable<T>
	{
		if (end - begin < 2)
		{
			return;
		}

		int middle = begin + (end - begin) / 2;
		MergeSort(indices, work, begin, middle, keys, isAscending);
		MergeSort(indices, work, middle, end, keys, isAscending);

		int left = begin;
		int right = middle;
		int dest = begin;
		while (left < middle && right < end)
		{
			// The right half is taken only when it strictly comes first, so ties keep the left
			// (earlier) entry first.
			if (ComesBefore(keys[indices[right]], keys[indices[left]], isAscending))
			{
				work[dest++] = indices[right++];
			}
			else
			{
				work[dest++] = indices[left++];
			}
		}
		while (left < middle)
		{
			work[dest++] = indices[left++];
		}
		while (right < end)
		{
			work[dest++] = indices[right++];
		}

		Array.Copy(work, begin, indices, begin, end - begin);
	}

	/// <summary>
	/// True when a has to be placed before b (never for equal keys).
	/// </summary>
	private static bool ComesBefore<T>(T a, T b, bool isAscending) where T : IComparable<T>
	{
		int result = a.CompareTo(b);
		return isAscending ? result < 0 : result > 0;
	}
}
