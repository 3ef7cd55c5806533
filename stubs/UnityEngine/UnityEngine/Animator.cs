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
        public float speed => 1f;
        public bool loop => false;
        public int shortNameHash => Animator.StringToHash(m_Name ?? "");
        public int fullPathHash => Animator.StringToHash("Base Layer." + (m_Name ?? ""));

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

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => runtimeAnimatorController != null;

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

        private string NameOf(int id)
        {
            string name;
            return m_HashNames.TryGetValue(id, out name) ? name : id.ToString();
        }

        public void SetBool(string name, bool value) => m_Bools[Remember(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[NameOf(id)] = value;
        public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool value) && value;
        public bool GetBool(int id) => GetBool(NameOf(id));

        public void SetFloat(string name, float value) => m_Floats[Remember(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[NameOf(id)] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float value) ? value : 0f;
        public float GetFloat(int id) => GetFloat(NameOf(id));

        public void SetInteger(string name, int value) => m_Ints[Remember(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[NameOf(id)] = value;
        public int GetInteger(string name) => m_Ints.TryGetValue(name, out int value) ? value : 0;
        public int GetInteger(int id) => GetInteger(NameOf(id));

        public void SetTrigger(string name) => m_Bools[Remember(name)] = true;
        public void SetTrigger(int id) => m_Bools[NameOf(id)] = true;
        public void ResetTrigger(string name) => m_Bools[Remember(name)] = false;
        public void ResetTrigger(int id) => m_Bools[NameOf(id)] = false;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = Remember(stateName);
        }

        public void Play(int stateNameHash) => Play(NameOf(stateNameHash), -1, 0f);
        public void Play(int stateNameHash, int layer) => Play(NameOf(stateNameHash), layer, 0f);

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer, 0f);

        public void StopPlayback()
        {
        }

        public void Rebind()
        {
            m_Bools.Clear();
            m_Floats.Clear();
            m_Ints.Clear();
            m_State = null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State, 0f, 0f);
        }
    }

    public sealed class Animation : Behaviour
    {
        private string m_Playing;

        public bool isPlaying => m_Playing != null;
        public bool playAutomatically { get; set; } = true;

        public bool IsPlaying(string name) => m_Playing == name;

        public bool Play()
        {
            return m_Playing != null;
        }

        public bool Play(string animation)
        {
            m_Playing = animation;
            return true;
        }

        public void CrossFade(string animation, float fadeLength) => m_Playing = animation;

        public void Rewind(string name)
        {
        }

        public void Rewind()
        {
        }

        public void Stop() => m_Playing = null;

        public void Stop(string name)
        {
            if (m_Playing == name)
            {
                m_Playing = null;
            }
        }
    }
}
