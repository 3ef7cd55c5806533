// Stand-in for UIWidgets: the events list views raise.
using System;
using UnityEngine.Events;

namespace UIWidgets
{
    [Serializable]
    public class ListViewBaseEvent : UnityEvent<int, ListViewItem>
    {
    }

    [Serializable]
    public class ListViewEvent : UnityEvent<int, string>
    {
    }
}
