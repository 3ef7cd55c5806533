// Stand-in for the FMOD low-level API: result codes, vectors, 3D attributes and channel groups. Plays nothing; keeps state.
using System;
using System.Collections.Generic;

namespace FMOD
{
    /// <summary>
    /// This stub has only four codes, numbered 0 to 3, whereas FMOD defines many more, and only OK
    /// keeps FMOD's numeric value.
    /// </summary>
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
    }

    internal sealed class ChannelGroupState
    {
        public float Pitch = 1f;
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
    }
}
