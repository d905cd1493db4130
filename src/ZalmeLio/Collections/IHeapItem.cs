using System;

namespace zalmeLio.Collections
{
    /// <summary>
    /// Describes a class that can be sorted by bbHeap.
    /// </summary>
    public interface IHeapItem<T> : IComparable<T>
    {
        /// <summary>
        /// The index in the heap in which the item is stored.
        /// </summary>
        int HeapIndex { get; set; }
    }
}
