// Stand-in for the Unity engine: Animator, RuntimeAnimatorController and AnimatorStateInfo. The animator keeps its
// parameters and the state last played; it plays no animation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string stateName, float normalizedTime, float length)
        {
            m_Name = stateName;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public float normalizedTime { get; }
        public float length { get; }

        public bool IsName(string name)
        {
            if (m_Name == null || name == null)
            {
                return false;
            }
            return name == m_Name || name == "Base Layer." + m_Name;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        private readonly Dictionary<int, string> m_HashNames = new Dictionary<int, string>();
        private string m_State;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        private string Remember(string name)
        {
            m_HashNames[StringToHash(name)] = name;
            return name;
        }

        public void SetBool(string name, bool value) => m_Bools[Remember(name)] = value;

        public void SetFloat(string name, float value) => m_Floats[Remember(name)] = value;

        public void SetInteger(string name, int value) => m_Ints[Remember(name)] = value;

        /// <summary>
        /// A trigger is stored as a plain bool and stays true until ResetTrigger. In Unity, a
        /// transition that uses the trigger clears it.
        /// </summary>
        public void SetTrigger(string name) => m_Bools[Remember(name)] = true;
        public void ResetTrigger(string name) => m_Bools[Remember(name)] = false;

        public void Play(string stateName) => Play(stateName, -1, 0f);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = Remember(stateName);
        }

        /// <summary>
        /// Switches state at once with no blend, and the duration is ignored.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, 0f);

        public void StopPlayback()
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // normalizedTime and length are always 0, and layerIndex is ignored.
            return new AnimatorStateInfo(m_State, 0f, 0f);
        }
    }

    public sealed class Animation : Behaviour
    {
        private string m_Playing;

        public bool Play(string animation)
        {
            m_Playing = animation;
            return true;
        }

        public void Rewind(string name)
        {
        }

        public void Stop() => m_Playing = null;
    }
}
