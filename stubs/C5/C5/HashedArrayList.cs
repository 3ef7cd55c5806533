// Stand-in for the C5 Generic Collection Library: HashedArrayList<T>, an indexed list that holds each item once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace C5
{
    public class HashedArrayList<T> : IList<T>, IReadOnlyList<T>
    {
        private readonly List<T> items;
        private readonly Dictionary<T, int> counts;
        private int nullCount;

        public HashedArrayList() : this(8)
        {
        }

        public HashedArrayList(int capacity)
        {
            items = new List<T>(Math.Max(capacity, 0));
            counts = new Dictionary<T, int>(EqualityComparer<T>.Default);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T Last
        {
            get
            {
                if (items.Count == 0)
                {
                    // C5 throws NoSuchItemException on an empty list, while this stub throws
                    // InvalidOperationException.
                    throw new InvalidOperationException("Collection is empty");
                }
                return items[items.Count - 1];
            }
        }

        public T this[int index]
        {
            get { return items[index]; }
            set
            {
                T old = items[index];
                if (Same(old, value))
                {
                    items[index] = value;
                    return;
                }
                if (Contains(value))
                {
                    throw new ArgumentException("Item already in indexed list");
                }
                Forget(old);
                items[index] = value;
                Remember(value);
            }
        }

        public bool Add(T item)
        {
            if (Contains(item))
            {
                return false;
            }
            items.Add(item);
            Remember(item);
            return true;
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public void Insert(int index, T item)
        {
            if (Contains(item))
            {
                // For a duplicate item, C5 throws DuplicateNotAllowedException with this message.
                // This stub throws ArgumentException here and in the indexer setter.
                throw new ArgumentException("Item already in indexed list");
            }
            items.Insert(index, item);
            Remember(item);
        }

        public bool Contains(T item)
        {
            if (item == null)
            {
                return nullCount > 0;
            }
            return counts.ContainsKey(item);
        }

        public int IndexOf(T item)
        {
            if (!Contains(item))
            {
                return -1;
            }
            // This stub scans the list to find the position. C5 keeps a hash from each item to its
            // index, so its lookup does not walk the list.
            var comparer = counts.Comparer;
            for (int i = 0; i < items.Count; i++)
            {
                if (item == null ? items[i] == null : items[i] != null && comparer.Equals(items[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            T item = items[index];
            items.RemoveAt(index);
            Forget(item);
        }

        public void Clear()
        {
            items.Clear();
            counts.Clear();
            nullCount = 0;
        }

        public bool Find(Func<T, bool> predicate, out T item)
        {
            foreach (T candidate in items)
            {
                if (predicate(candidate))
                {
                    item = candidate;
                    return true;
                }
            }
            item = default(T);
            return false;
        }

        public int FindIndex(Func<T, bool> predicate)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (predicate(items[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public void ForEach(Action<T> action)
        {
            foreach (T item in items.ToArray())
            {
                action(item);
            }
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

        private bool Same(T a, T b)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }
            return counts.Comparer.Equals(a, b);
        }

        private void Remember(T item)
        {
            if (item == null)
            {
                nullCount++;
            }
            else
            {
                counts[item] = 1;
            }
        }

        private void Forget(T item)
        {
            if (item == null)
            {
                nullCount = 0;
            }
            else
            {
                counts.Remove(item);
            }
        }
    }
}
