// Stand-in for the C5 Generic Collection Library: HashSet<T>, an unordered set.
using System.Collections;
using System.Collections.Generic;

namespace C5
{
    public class HashSet<T> : ICollection<T>
    {
        private readonly System.Collections.Generic.HashSet<T> items;

        public HashSet()
        {
            items = new System.Collections.Generic.HashSet<T>();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Add(T item)
        {
            return items.Add(item);
        }

        void ICollection<T>.Add(T item)
        {
            items.Add(item);
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public bool Remove(T item)
        {
            return items.Remove(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
