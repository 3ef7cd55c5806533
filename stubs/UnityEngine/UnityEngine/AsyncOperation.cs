// Stand-in for the Unity engine: AsyncOperation and ResourceRequest, work that completes on a later frame.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;
        private bool m_IsDone;

        public bool isDone => m_IsDone;

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        internal void SetDone()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
            progress = 1f;
            Action<AsyncOperation> callback = m_Completed;
            m_Completed = null;
            callback?.Invoke(this);
        }
    }
}
