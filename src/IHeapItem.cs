/*
 * Items that compare with each other and store their own heap position.
 */
using System;

public interface IHeapItem<T> : IComparable<T> {
int HeapIndex {
get;
set;
}
}
