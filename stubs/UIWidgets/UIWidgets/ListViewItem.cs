// Stand-in for UIWidgets: ListViewItem, the component showing one entry of a list view.
using UnityEngine;

namespace UIWidgets
{
    public class ListViewItem : MonoBehaviour
    {
    }
}
