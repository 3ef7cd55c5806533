// Stand-in for UIWidgets: ListView, a selectable list of strings.
namespace UIWidgets
{
    public class ListView : ListViewCustom<string>
    {
        public ListViewEvent OnSelectString = new ListViewEvent();

        protected override void OnItemSelected(int index)
        {
            OnSelectString.Invoke(index, DataSource[index]);
        }
    }
}
