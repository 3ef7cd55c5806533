// Stand-in for the FMOD Studio API: the studio system, event instances, parameters, buses, VCAs and banks.
// Plays nothing; each handle keeps its state (playback state, parameters, volume, pause).
using System.Collections.Generic;
using FMOD;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    public struct System
    {
        public global::System.IntPtr handle;

        public bool isValid()
        {
            return Handles.Get<SystemState>(handle) != null;
        }

        public RESULT getBus(string path, out Bus bus)
        {
            bus = new Bus();
            var state = Handles.Get<SystemState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            if (string.IsNullOrEmpty(path))
                return RESULT.ERR_INVALID_PARAM;
            // Any non-empty path succeeds, and the first lookup of each path creates its state.
            // FMOD instead returns an error for a bus, VCA or bank that is not loaded. The same
            // holds for getVCA and getBank.
            bus.handle = state.Lookup(path, () => new BusState());
            return RESULT.OK;
        }

        public RESULT getVCA(string path, out VCA vca)
        {
            vca = new VCA();
            var state = Handles.Get<SystemState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            if (string.IsNullOrEmpty(path))
                return RESULT.ERR_INVALID_PARAM;
            vca.handle = state.Lookup(path, () => new VcaState());
            return RESULT.OK;
        }

        public RESULT getBank(string path, out Bank bank)
        {
            bank = new Bank();
            var state = Handles.Get<SystemState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            if (string.IsNullOrEmpty(path))
                return RESULT.ERR_INVALID_PARAM;
            bank.handle = state.Lookup(path, () => new BankState());
            return RESULT.OK;
        }

        public RESULT flushCommands()
        {
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct EventInstance
    {
        public global::System.IntPtr handle;

        internal EventState State => Handles.Get<EventState>(handle);

        public bool isValid()
        {
            return State != null;
        }

        public RESULT start()
        {
            var state = State;
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            // The state becomes PLAYING at once. FMOD can first report STARTING while the start
            // command is processed.
            state.PlaybackState = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            var state = State;
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            // mode is ignored and the state becomes STOPPED at once. In FMOD, an ALLOWFADEOUT stop
            // can report STOPPING while the event fades out.
            state.PlaybackState = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT release()
        {
            var state = State;
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.ReleaseParameters();
            // The handle turns invalid at once, even while the instance is PLAYING. FMOD keeps a
            // released instance alive until it stops, then destroys it.
            Handles.Remove(handle);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            var eventState = State;
            state = eventState != null ? eventState.PlaybackState : PLAYBACK_STATE.STOPPED;
            return eventState != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setVolume(float volume)
        {
            var state = State;
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(ref float volume, ref float finalvolume)
        {
            var state = State;
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            volume = state.Volume;
            // finalvolume only copies the instance's own volume. In FMOD it also reflects the
            // buses and VCAs the event plays through.
            finalvolume = state.Volume;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            var state = State;
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            // An unknown name silently creates a parameter here. FMOD reports an error for a
            // parameter the event does not have.
            state.Parameter(name).Value = value;
            return RESULT.OK;
        }

        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            instance = new ParameterInstance();
            var state = State;
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            instance.handle = state.Parameter(name).Handle;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            var state = State;
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.Attributes = attributes;
            return RESULT.OK;
        }
    }

    public struct ParameterInstance
    {
        public global::System.IntPtr handle;
    }

    public struct Bus
    {
        public global::System.IntPtr handle;

        public bool isValid()
        {
            return Handles.Get<BusState>(handle) != null;
        }

        public RESULT setPaused(bool paused)
        {
            var state = Handles.Get<BusState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.Paused = paused;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            var state = Handles.Get<BusState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.Volume = volume;
            return RESULT.OK;
        }

        public RESULT stopAllEvents(STOP_MODE mode)
        {
            // No events are stopped, since this stub keeps no link between buses and event
            // instances.
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT lockChannelGroup()
        {
            var state = Handles.Get<BusState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            if (state.ChannelGroup == global::System.IntPtr.Zero)
                state.ChannelGroup = Handles.Add(new ChannelGroupState());
            return RESULT.OK;
        }

        public RESULT getChannelGroup(out ChannelGroup group)
        {
            group = new ChannelGroup();
            var state = Handles.Get<BusState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            group.handle = state.ChannelGroup;
            return RESULT.OK;
        }
    }

    public struct VCA
    {
        public global::System.IntPtr handle;

        public bool isValid()
        {
            return Handles.Get<VcaState>(handle) != null;
        }

        public RESULT setVolume(float volume)
        {
            var state = Handles.Get<VcaState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.Volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            var state = Handles.Get<VcaState>(handle);
            volume = state != null ? state.Volume : 0f;
            finalvolume = volume;
            return state != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct Bank
    {
        public global::System.IntPtr handle;

        public RESULT loadSampleData()
        {
            var state = Handles.Get<BankState>(handle);
            if (state == null)
                return RESULT.ERR_INVALID_HANDLE;
            state.SampleDataLoaded = true;
            return RESULT.OK;
        }
    }

    internal sealed class SystemState
    {
        private readonly Dictionary<string, global::System.IntPtr> byPath = new Dictionary<string, global::System.IntPtr>();

        public global::System.IntPtr Lookup(string path, global::System.Func<object> create)
        {
            global::System.IntPtr handle;
            if (!byPath.TryGetValue(path, out handle))
            {
                handle = Handles.Add(create());
                byPath.Add(path, handle);
            }
            return handle;
        }
    }

    internal sealed class EventState
    {
        private readonly Dictionary<string, ParameterState> parameters = new Dictionary<string, ParameterState>();

        public string Path;
        public PLAYBACK_STATE PlaybackState = PLAYBACK_STATE.STOPPED;
        public float Volume = 1f;
        public ATTRIBUTES_3D Attributes;

        public ParameterState Parameter(string name)
        {
            ParameterState parameter;
            if (!parameters.TryGetValue(name ?? string.Empty, out parameter))
            {
                parameter = new ParameterState();
                parameter.Handle = Handles.Add(parameter);
                parameters.Add(name ?? string.Empty, parameter);
            }
            return parameter;
        }

        public void ReleaseParameters()
        {
            foreach (var parameter in parameters.Values)
                Handles.Remove(parameter.Handle);
            parameters.Clear();
        }
    }

    internal sealed class ParameterState
    {
        public global::System.IntPtr Handle;
        public float Value;
    }

    internal sealed class BusState
    {
        public bool Paused;
        public float Volume = 1f;
        public global::System.IntPtr ChannelGroup;
    }

    internal sealed class VcaState
    {
        public float Volume = 1f;
    }

    internal sealed class BankState
    {
        public bool SampleDataLoaded;
    }

    internal static class StudioFactory
    {
        public static System CreateSystem()
        {
            return new System { handle = Handles.Add(new SystemState()) };
        }

        public static EventInstance CreateEvent(string path)
        {
            return new EventInstance { handle = Handles.Add(new EventState { Path = path }) };
        }
    }
}
