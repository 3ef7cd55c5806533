/*
 * Static wrapper around the FMOD Studio runtime for volume, pausing, stopping and one-shot
 * playback. Bus and VCA handles are looked up by path on first use, cached in static fields, and
 * looked up again whenever the cached handle stops being valid. Every public call catches
 * exceptions, logs them with Debug.LogException, and returns a neutral value instead of throwing.
 * One-shots go either straight to RuntimeManager or through GetEvent for volume and parameter
 * control. The delayed variants schedule the same calls with Timer.DelayedCall.
 */
using System;
using DG.Tweening;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public static class SoundManager
{
    /// <summary>
    /// Runs once, the first time any member of the class is touched. It does nothing if the Studio
    /// system is not yet valid.
    /// </summary>
    static SoundManager()
    {
        if (RuntimeManager.StudioSystem.isValid())
        {
            // Necesario para evitar que, si la primera bank que se carga no tiene lasmpledata, no la vuelve a cargar
            var bank = GetBank("bank:/Musicbank");
            bank.loadSampleData();
        }
    }

    private static VCA sfxVca;
    /// <summary>
    /// Lazy lookup: an invalid cached handle, including the default one at startup, triggers getVCA
    /// and stores the result for the next access. The bus properties below follow the same pattern.
    /// </summary>
    private static VCA SfxVca => sfxVca.isValid() ? sfxVca : sfxVca = GetVca("vca:/SFX settings");

    private static VCA uiVca;
    private static VCA UiVca => uiVca.isValid() ? uiVca : uiVca = GetVca("vca:/MENU SFX settings");

    private static VCA musicVca;
    private static VCA MusicVca => musicVca.isValid() ? musicVca : musicVca = GetVca("vca:/MUSIC settings");

    private static Bus globalMixBus;
    private static Bus GlobalMixBus => globalMixBus.isValid() ? globalMixBus : globalMixBus = GetBus("bus:/Global Mix");

    private static Bus sfxBus;
    private static Bus SfxBus => sfxBus.isValid() ? sfxBus : sfxBus = GetBus("bus:/Global Mix/InGame/SFX");

    private static Bus musicBus;
    private static Bus MusicBus => musicBus.isValid() ? musicBus : musicBus = GetBus("bus:/Global Mix/InGame/MUSIC");

    /// <summary>
    /// Touching any static member runs the static constructor, so callers can invoke this at a
    /// chosen moment to load the bank's sample data early. The return value carries no information.
    /// </summary>
    public static bool InitStaticConstructor()
    {
        return true;
    }

    public static void SetGlobalVolume(float volume)
    {
        try
        {
            // Sets the volume of the top-level mix bus, which affects all audio routed under it.
            GlobalMixBus.setVolume(volume);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>Valor entre 0 y 1</summary>
    public static void SetMusicVolume(float volume)
    {
        try
        {
            MusicVca.setVolume(volume);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static float GetMusicVolume()
    {
        try
        {
            // Returns the VCA's own volume level, not its final computed volume, or 0 if the call
            // throws.
            MusicVca.getVolume(out var volume, out var finalVolume);
            return volume;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return 0;
        }
    }

    /// <summary>Valor entre 0 y 1</summary>
    public static void SetSfxVolume(float volume)
    {
        try
        {
            SfxVca.setVolume(volume);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>Valor entre 0 y 1</summary>
    public static void SetUiVolume(float volume)
    {
        try
        {
            UiVca.setVolume(volume);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>Reproduce el sonido completo hasta su final</summary>
    public static void PlayOneShot(string eventName, Vector3 position = new Vector3())
    {
        try
        {
            // Empty names are dropped here instead of being passed to RuntimeManager.
            if (eventName.IsNullOrEmpty())
            {
                return;
            }
            RuntimeManager.PlayOneShot(eventName, position);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void PlayOneShot(FMODAsset asset, Vector3 position = new Vector3())
    {
        try
        {
            if (asset == null)
            {
                return;
            }
            // Forwards the asset's id to the string overload.
            PlayOneShot(asset.id, position);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Unlike the short overload, this creates an instance so that volume and one parameter can be
    /// set before it starts. If the event can't be found, GetEvent returns a default instance that
    /// fails isValid, and a warning is logged. Calling release right after start lets FMOD free the
    /// instance once it finishes playing.
    /// </summary>
    public static void PlayOneShot(string path, Vector3 position, float volume, string parameterName, float parameterValue)
    {
        try
        {
            var instance = GetEvent(path);

            if (!instance.isValid())
            {
                Debug.LogWarning("PlayOneShot couldn't find event: \"" + path + "\"");
                return;
            }

            var attributes = position.To3DAttributes();
            instance.set3DAttributes(attributes);
            instance.setParameterValue(parameterName, parameterValue);
            instance.setVolume(volume);
            instance.start();
            instance.release();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void PlayOneShot(FMODAsset asset, Vector3 position, float volume, string parameterName, float parameterValue)
    {
        try
        {
            if (asset == null)
            {
                return;
            }
            PlayOneShot(asset.id, position, volume, parameterName, parameterValue);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Only the name is checked now. The event is resolved when the delayed call fires, so lookup
    /// failures surface inside that later call's own try/catch.
    /// </summary>
    public static void PlayOneShotDelayed(string eventName, float delay, Vector3 position = new Vector3())
    {
        try
        {
            if (eventName.IsNullOrEmpty())
            {
                return;
            }
            // The lambda captures the arguments, so the sound plays at the position given now, not
            // wherever the caller is when the delay ends.
            Timer.DelayedCall(delay, () => PlayOneShot(eventName, position));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void PlayOneShotDelayed(FMODAsset asset, float delay, Vector3 position = new Vector3())
    {
        try
        {
            if (asset == null)
            {
                return;
            }
            Timer.DelayedCall(delay, () => PlayOneShot(asset, position));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }


    public static void PlayOneShotDelayed(string eventName, float delay, Vector3 position, float volume, string parameterName, float parameterValue)
    {
        try
        {
            if (eventName.IsNullOrEmpty())
            {
                return;
            }
            Timer.DelayedCall(delay, () => PlayOneShot(eventName, position, volume, parameterName, parameterValue));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void PlayOneShotDelayed(FMODAsset asset, float delay, Vector3 position, float volume, string parameterName, float parameterValue)
    {
        try
        {
            if (asset == null)
            {
                return;
            }
            Timer.DelayedCall(delay, () => PlayOneShot(asset, position, volume, parameterName, parameterValue));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Cached channel group of the in-game SFX bus, filled on first use by GetChannelGroup.
    /// </summary>
    static ChannelGroup sfxGroup;

    /// <summary>
    /// Pitch is set on the low-level channel group taken from the SFX bus. If that bus can't be
    /// found yet, nothing is set and a later call tries the lookup again.
    /// </summary>
    public static void SetSfxPitch(float value)
    {
        try
        {
            GetChannelGroup("bus:/Global Mix/InGame/SFX", ref sfxGroup);
            if (sfxGroup.hasHandle())
            {
                sfxGroup.setPitch(value);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void StopSfxSounds()
    {
        try
        {
            // ALLOWFADEOUT lets events play their fade-out instead of cutting off at once.
            SfxBus.stopAllEvents(STOP_MODE.ALLOWFADEOUT);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void StopMusic()
    {
        try
        {
            MusicBus.stopAllEvents(STOP_MODE.ALLOWFADEOUT);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void PauseAllSounds(bool pause)
    {
        try
        {
            // The SFX and music buses sit under the global mix, so pausing it also pauses what
            // PauseSfx and PauseMusic control separately.
            GlobalMixBus.setPaused(pause);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void PauseSfx(bool pause)
    {
        try
        {
            SfxBus.setPaused(pause);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void PauseMusic(bool pause)
    {
        try
        {
            MusicBus.setPaused(pause);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private static void GetChannelGroup(string busName, ref ChannelGroup group)
    {
        // The bus is looked up only while the group has no handle, so once filled the cached group
        // is reused.
        if (!group.hasHandle())
        {
            Bus bus;
            RuntimeManager.StudioSystem.getBus(busName, out bus);
            if (bus.isValid())
            {
                // The studio bus is not aware of the CHANNEL.GROUP_ALLOCATION we might give to its channel group,
                // so by default it will create a master channel group with delay upon loading.
                // To avoid this we simply lock it before we try to get the ChannelGroup
                bus.lockChannelGroup();

                // Flushing the commands issued by the studiosystem (such as lockChannelGroup)
                RuntimeManager.StudioSystem.flushCommands();

                // Grab the ChannelGroup from the locked bus. The ChannelGroup will behave exactly as one allocated
                // and owned by FMOD by the bus - for example any further setVolume calls on the channel group from
                // user code will be overridden by the system when the system performs its own volume calculations.
                bus.getChannelGroup(out group);
            }
        }
    }

    private static VCA GetVca(string vcaName)
    {
        VCA vca;
        // The result code is not checked. An unknown path leaves an invalid handle, which the lazy
        // properties look up again on their next access.
        RuntimeManager.StudioSystem.getVCA(vcaName, out vca);
        return vca;
    }

    private static Bus GetBus(string busName)
    {
        Bus bus;
        RuntimeManager.StudioSystem.getBus(busName, out bus);
        return bus;
    }

    /// <summary>
    /// Used only by the static constructor.
    /// </summary>
    private static Bank GetBank(string bankName)
    {
        Bank bank;
        RuntimeManager.StudioSystem.getBank(bankName, out bank);
        return bank;
    }

    /// <summary>
    /// Catches only EventNotFoundException and returns a default, invalid instance for it. Other
    /// exceptions reach the caller.
    /// </summary>
    public static EventInstance GetEvent(string eventId)
    {
        try
        {
            return RuntimeManager.CreateInstance(eventId);
        }
        catch (EventNotFoundException e)
        {
            Debug.LogException(e);
            return new EventInstance();
        }
    }

    public static PLAYBACK_STATE GetEventState(EventInstance eventInst)
    {
        // STOPPED is returned both for invalid instances and for failed queries, so callers can't
        // tell those apart from a real stop.
        var state = PLAYBACK_STATE.STOPPED;
        try
        {
            if (eventInst.isValid())
            {
                eventInst.getPlaybackState(out state);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return state;
    }

    public static bool IsEventPlaying(EventInstance eventInst)
    {
        try
        {
            var state = GetEventState(eventInst);
            // A just-started event, or one held at a sustain point, reports true here. An event in
            // the STOPPING state does not.
            return state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING || state == PLAYBACK_STATE.SUSTAINING;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    public static void StartEvent(EventInstance eventInst)
    {
        try
        {
            if (eventInst.isValid())
            {
                eventInst.start();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void StopEvent(EventInstance eventInst, STOP_MODE mode = STOP_MODE.ALLOWFADEOUT, bool release = false)
    {
        try
        {
            if (eventInst.isValid())
            {
                eventInst.stop(mode);
                // With release true the instance is also released after stopping, so the caller
                // should drop the handle afterwards.
                if (release)
                {
                    ReleaseEvent(eventInst);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void ReleaseEvent(EventInstance eventInst)
    {
        try
        {
            if (eventInst.isValid())
            {
                eventInst.release();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

    }

    public static void SetEventParameter(EventInstance eventInst, string paramName, float paramValue)
    {
        try
        {
            if (eventInst.isValid())
            {
                eventInst.setParameterValue(paramName, paramValue);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static ParameterInstance GetEventParameter(EventInstance eventInst, string paramName)
    {
        try
        {
            if (eventInst.isValid())
            {
                eventInst.getParameter(paramName, out var parameter);
                return parameter;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        // Reached when the event is invalid or the call throws, giving a default
        // ParameterInstance.
        return new ParameterInstance();
    }
}
