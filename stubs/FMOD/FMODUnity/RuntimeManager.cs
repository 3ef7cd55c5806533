// Stand-in for the FMOD for Unity integration: the runtime manager and conversion helpers. Plays nothing.
using System;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public class EventNotFoundException : Exception
    {
        public string Path;

        public EventNotFoundException(string path)
            : base("FMOD Studio event not found '" + path + "'")
        {
            Path = path;
        }
    }

    public static class RuntimeManager
    {
        private static FMOD.Studio.System studioSystem;

        public static FMOD.Studio.System StudioSystem
        {
            get
            {
                if (!studioSystem.isValid())
                    studioSystem = StudioFactory.CreateSystem();
                return studioSystem;
            }
        }

        public static EventInstance CreateInstance(string path)
        {
            // Only a null or empty path throws here. FMOD for Unity throws for any path it cannot
            // find in the loaded banks.
            if (string.IsNullOrEmpty(path))
                throw new EventNotFoundException(path);
            StudioSystem.flushCommands();
            return StudioFactory.CreateEvent(path);
        }

        public static void PlayOneShot(string path, Vector3 position = new Vector3())
        {
            var instance = CreateInstance(path);
            instance.set3DAttributes(position.To3DAttributes());
            instance.start();
            instance.release();
        }
    }

    public static class RuntimeUtils
    {
        public static VECTOR ToFMODVector(this Vector3 vec)
        {
            VECTOR result;
            result.x = vec.x;
            result.y = vec.y;
            result.z = vec.z;
            return result;
        }

        public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
        {
            var attributes = new ATTRIBUTES_3D();
            attributes.position = pos.ToFMODVector();
            attributes.forward = new VECTOR { x = 0f, y = 0f, z = 1f };
            attributes.up = new VECTOR { x = 0f, y = 1f, z = 0f };
            return attributes;
        }
    }
}
