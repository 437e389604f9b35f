/*
 * Immutable pair of an element and its index, both set only by the constructor.
 */
using System;

namespace System.Linq
{
    public class IndexedItem<T>
    {

        public IndexedItem(T element, int index)
        {
            this.Element = element;
            this.Index = index;
        }

        public T Element { get; private set; }

        public int Index { get; private set; }
    }
}
