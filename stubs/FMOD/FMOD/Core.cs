// Stand-in for the FMOD low-level API: result codes, vectors, 3D attributes and channel groups. Plays nothing; keeps state.
using System;
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_EVENT_NOTFOUND
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }

    public struct ChannelGroup
    {
        public IntPtr handle;

        public bool hasHandle()
        {
            return handle != IntPtr.Zero;
        }

        public RESULT setPitch(float pitch)
        {
            var state = Handles.Get<ChannelGroupState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.Pitch = pitch;
            return RESULT.OK;
        }

        public RESULT getPitch(out float pitch)
        {
            var state = Handles.Get<ChannelGroupState>(handle);
            pitch = state != null ? state.Pitch : 0f;
            return state != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setVolume(float volume)
        {
            var state = Handles.Get<ChannelGroupState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            var state = Handles.Get<ChannelGroupState>(handle);
            volume = state != null ? state.Volume : 0f;
            return state != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    internal sealed class ChannelGroupState
    {
        public float Pitch = 1f;
        public float Volume = 1f;
    }

    internal static class Handles
    {
        private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
        private static long next;

        public static IntPtr Add(object state)
        {
            var handle = new IntPtr(++next);
            objects[handle] = state;
            return handle;
        }

        public static T Get<T>(IntPtr handle) where T : class
        {
            object state;
            return handle != IntPtr.Zero && objects.TryGetValue(handle, out state) ? state as T : null;
        }

        public static void Remove(IntPtr handle)
        {
            objects.Remove(handle);
        }

        public static IEnumerable<T> All<T>() where T : class
        {
            var result = new List<T>();
            foreach (var state in objects.Values)
            {
                if (state is T typed)
                    result.Add(typed);
            }
            return result;
        }
    }
}
