// Stand-in for UIWidgets: ListViewCustom<TItem>, a selectable list of data entries (state plus events; no item views are built).
using UnityEngine;

namespace UIWidgets
{
    public class ListViewCustom<TItem> : MonoBehaviour
    {
        public ListViewBaseEvent OnSelect = new ListViewBaseEvent();
        public ListViewBaseEvent OnDeselect = new ListViewBaseEvent();
        public ListViewBaseEvent OnItemUpdate = new ListViewBaseEvent();

        private ObservableList<TItem> dataSource;
        private int selectedIndex = -1;

        public ObservableList<TItem> DataSource
        {
            get
            {
                if (dataSource == null)
                {
                    DataSource = new ObservableList<TItem>();
                }
                return dataSource;
            }
            set
            {
                if (dataSource != null)
                {
                    dataSource.OnChange -= UpdateItems;
                }
                dataSource = value ?? new ObservableList<TItem>();
                dataSource.OnChange += UpdateItems;
                UpdateItems();
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { Select(value); }
        }

        public TItem SelectedItem
        {
            get { return selectedIndex >= 0 && selectedIndex < DataSource.Count ? DataSource[selectedIndex] : default(TItem); }
        }

        public int Add(TItem item)
        {
            DataSource.Add(item);
            return DataSource.Count - 1;
        }

        public int Remove(TItem item)
        {
            int index = DataSource.IndexOf(item);
            if (index < 0)
            {
                return -1;
            }
            if (index == selectedIndex)
            {
                DeselectCurrent();
            }
            else if (index < selectedIndex)
            {
                selectedIndex--;
            }
            DataSource.RemoveAt(index);
            return index;
        }

        public void Clear()
        {
            DeselectCurrent();
            DataSource.Clear();
        }

        public int GetItemsCount()
        {
            return DataSource.Count;
        }

        public void Select(int index)
        {
            if (index < 0 || index >= DataSource.Count)
            {
                DeselectCurrent();
                return;
            }
            if (index != selectedIndex)
            {
                DeselectCurrent();
            }
            selectedIndex = index;
            // Here and in DeselectCurrent the item argument is always null, where UIWidgets passes
            // the component showing that entry.
            OnSelect.Invoke(index, null);
            OnItemSelected(index);
        }

        public void DeselectCurrent()
        {
            if (selectedIndex < 0)
            {
                return;
            }
            int index = selectedIndex;
            selectedIndex = -1;
            OnDeselect.Invoke(index, null);
        }

        public void UpdateItems()
        {
            if (dataSource != null && selectedIndex >= dataSource.Count)
            {
                selectedIndex = -1;
            }
        }

        protected virtual void OnItemSelected(int index)
        {
        }
    }
}
