using System;

/// <summary>
/// Array helpers that return a new array and leave the one passed in unchanged. A null array is
/// treated as empty.
/// </summary>
public static class bbArrayUtility<T>
{
	/// <summary>
	/// The array with item added at the end.
	/// </summary>
	public static T[] Appended(T[] array, T item)
	{
		return Inserted(array, array == null ? 0 : array.Length, item);
	}

	/// <summary>
	/// The array with item added at the end, unless that same reference is already in it; then
	/// the array itself is returned.
	/// </summary>
	public static T[] AppendedUniqueReference(T[] array, T item)
	{
		if (array != null && Array.Exists(array, element => ReferenceEquals(element, item)))
		{
			return array;
		}
		return Appended(array, item);
	}

	/// <summary>
	/// The array with item inserted at index.
	/// </summary>
	public static T[] Inserted(T[] array, int index, T item)
	{
		T[] result = ResizedAt(array, index, 1);
		result[index] = item;
		return result;
	}

	/// <summary>
	/// The array without the count elements starting at index.
	/// </summary>
	public static T[] Deleted(T[] array, int index, int count)
	{
		return ResizedAt(array, index + count - 1, -count);
	}

	/// <summary>
	/// The array cut or padded with default values at the end to length.
	/// </summary>
	public static T[] Resized(T[] array, int length)
	{
		T[] result = new T[length];
		if (array != null)
		{
			Array.Copy(array, result, Math.Min(array.Length, length));
		}
		return result;
	}

	/// <summary>
	/// A positive count inserts that many default values at index. A negative count removes
	/// that many elements, the last of which is at index: ResizedAt(a, 8, -2) removes 7 and 8.
	/// </summary>
	public static T[] ResizedAt(T[] array, int index, int count)
	{
		if (array == null)
		{
			array = new T[0];
		}
		int start = count < 0 ? index + count + 1 : index;
		int removed = count < 0 ? -count : 0;
		T[] result = new T[array.Length + count];
		Array.Copy(array, result, start);
		Array.Copy(array, start + removed, result, start + count + removed, array.Length - start - removed);
		return result;
	}
}
