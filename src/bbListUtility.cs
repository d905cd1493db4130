using System.Collections.Generic;

/// <summary>
/// Extension methods for List&lt;T&gt;.
/// </summary>
public static class bbListUtility
{
	/// <summary>
	/// Appends count copies of value to the end of the list.
	/// </summary>
	public static void Fill<T>(this List<T> list, T value, int count)
	{
		for (int i = 0; i < count; i++)
		{
			list.Add(value);
		}
	}
}
