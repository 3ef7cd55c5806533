// Stand-in for uFileBrowser: an in-game file picker, reduced to its OnSubmit event (raised with the chosen file's path).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace uFileBrowser
{
    public class FileBrowser : MonoBehaviour
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public SubmitEvent OnSubmit = new SubmitEvent();
    }
}
