// Stand-in for UIWidgets: ObservableList<T>, a list that reports its changes (batched between BeginUpdate and EndUpdate).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UIWidgets
{
    public class ObservableList<T> : IList<T>, IReadOnlyList<T>
    {
        private readonly List<T> items;
        private int updateDepth;
        private bool changed;

        public event Action OnChange;

        public ObservableList()
        {
            items = new List<T>();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return items[index]; }
            set
            {
                items[index] = value;
                Changed();
            }
        }

        public void BeginUpdate()
        {
            updateDepth++;
        }

        public void EndUpdate()
        {
            if (updateDepth > 0)
            {
                updateDepth--;
            }
            if (updateDepth == 0 && changed)
            {
                Changed();
            }
        }

        public void Add(T item)
        {
            items.Add(item);
            Changed();
        }

        public void Insert(int index, T item)
        {
            items.Insert(index, item);
            Changed();
        }

        public bool Remove(T item)
        {
            bool removed = items.Remove(item);
            if (removed)
            {
                Changed();
            }
            return removed;
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
            Changed();
        }

        public void Clear()
        {
            items.Clear();
            Changed();
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public int IndexOf(T item)
        {
            return items.IndexOf(item);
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

        private void Changed()
        {
            if (updateDepth > 0)
            {
                changed = true;
                return;
            }
            changed = false;
            if (OnChange != null)
            {
                OnChange();
            }
        }
    }
}
