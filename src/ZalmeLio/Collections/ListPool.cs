using System.Collections.Generic;

namespace zalmeLio.Collections
{
	/// <summary>
	/// Shared pool of reusable lists: Get hands out an empty list, Release clears it and keeps it
	/// for a later Get.
	/// </summary>
	public static class ListPool<T>
	{
		private static readonly Stack<List<T>> _pool = new Stack<List<T>>();

		public static List<T> Get()
		{
			return _pool.Count > 0 ? _pool.Pop() : new List<T>();
		}

		public static void Release(List<T> list)
		{
			list.Clear();
			_pool.Push(list);
		}
	}
}
