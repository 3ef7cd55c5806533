using System;
using System.IO;
using System.Text;
using Steamworks;
using UnityEngine.SceneManagement;
using UnityEngine;

/// <summary>
/// This little class does the needed initializations for the Steam user.
/// </summary>
public class SteamManager : ComponentSingleton<SteamManager>
{
    public static Action OnInitFailed;

    /// <summary>
    /// This reads Instance, so it goes through the singleton accessor.
    /// </summary>
    public static bool Initialized { get { return Instance.initialized; } }

    /// <summary>
    /// This is static so it outlives any single instance. It is set only after a successful Init.
    /// </summary>
    private static bool everInialized;

    private bool initialized;
    private SteamAPIWarningMessageHook_t steamWarningMessageHook;
    private Callback<GameOverlayActivated_t> gameOverlayActivated;

    private static void SteamApiDebugTextHook(int nSeverity, StringBuilder pchDebugText)
    {
        Debug.LogWarning(pchDebugText);
    }

    protected override void OnCreate()
    {
        // This throws only if an earlier instance completed Init. A failed attempt does not block
        // a later one.
        if (everInialized)
            throw new Exception("Tried to Initialize the SteamAPI twice in one session!");

        // This runs before RestartAppIfNecessary. If the file still exists afterwards, the
        // application is asked to quit.
        DeleteSteamAppId();

        // We want this object to exist in every scene
        DontDestroyOnLoad();

        // Safety checks
        if (!Packsize.Test())
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);

        if (!DllCheck.Test())
            Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);

        // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
        // Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
        try
        {
            // The game should be launched with steam on, otherwise not.
            if (SteamAPI.RestartAppIfNecessary((AppId_t)416680)) // your Steam AppId
            {
                // Steam client detected, relaunching through it's interface
                Application.Quit();
                // Application.Quit does not end this method, so the return skips Init while the
                // application closes.
                return;
            }
        }
        catch (DllNotFoundException e)
        {
            // We catch this exception here, as it will be the first occurence of it.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);
            // When a handler is registered it replaces quitting, so the caller decides how to
            // handle the failure.
            if (OnInitFailed != null)
                OnInitFailed();
            else
                Application.Quit();
            return;
        }

        // Initializes the Steamworks API.
        // If this returns false then this indicates one of the following conditions:
        // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
        // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [lib]steam_appid.txt in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [lib]steam_appid.txt file.
        // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
        // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
        // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
        // Valve's documentation for this is located here:
        // https://partner.steamgames.com/doc/sdk/api#initialization_and_shutdown
        initialized = SteamAPI.Init();
        if (!initialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);
            if (OnInitFailed != null)
                OnInitFailed();
            else
                Application.Quit();
            
            return;
        }

        // Settings are loaded only after Steam initialised successfully.
        GameSettings.LoadIfNeeded();
        everInialized = true;
    }

    private void OnEnable()
    {
        // Hooks and callbacks are registered only for an initialised instance.
        if (!initialized)
            return;

        // cache Steamworks Warning Message hook
        if (steamWarningMessageHook == null)
        {
            // Set up our callback to receive warning messages from Steam.
            // You must launch with "-debug_steamapi" in the launch args to receive warnings.
            steamWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamApiDebugTextHook);
            SteamClient.SetWarningMessageHook(steamWarningMessageHook);
        }

        // setup callback functions
        if (gameOverlayActivated == null)
            gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
    }

    private void DeleteSteamAppId()
    {
        try
        {
            if (File.Exists("steam_appid.txt"))
                File.Delete("steam_appid.txt");
        }
        catch (Exception)
        {
            // probably in a debug Editor
        }
        finally
        {
            if (File.Exists("steam_appid.txt"))
            {
                Debug.LogError("Cannot delete steam_appid.txt. Quitting...");
                Application.Quit();
            }
        }
    }

    private void OnDestroy()
    {
        // Only the instance that initialised the API shuts it down.
        if (!initialized)
            return;

        // Shutdown Steam.
        // Ideally call SteamAPI.Shutdown() in OnApplicationQuit, but Unity is unreliable in calling it.
        SteamAPI.Shutdown();
    }

    private void Update()
    {
        // Callbacks such as the overlay callback are delivered only through this per-frame call.
        if (!initialized)
            return;

        // Run the Steam callbacks.
        SteamAPI.RunCallbacks();
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        // Opening the overlay pauses the game and closing it unpauses. Nothing happens without a
        // GameManager.
        if (GameManager.Instance != null)
            GameManager.Instance.Pause(pCallback.m_bActive != 0);
    }

    public string GetBuildIdentifier()
    {
        string beta;
        int buildId = (int)SteamApps.GetAppBuildId();
        // On a beta branch the result is the branch name plus the build id, for example "qa_test"
        // and 1234 give "qa_test_1234". Otherwise it is just the id. The branch name is read with
        // a buffer of 50.
        if (SteamApps.GetCurrentBetaName(out beta, 50))
        {
            return beta + "_" + buildId;
        }
        
        return buildId.ToString();
    }

    public bool IsInDevBranch()
    {
        string beta;
        if (SteamApps.GetCurrentBetaName(out beta, 50))
        {
            // Only these three branch names count as dev branches. Any other beta or no beta
            // returns false.
            if (beta == "dev_branch" || beta == "qa_test" || beta == "play_test")
                return true;
        }

        return false;
    }

    public CSteamID GetUserIdentifier() { return SteamUser.GetSteamID(); }

    public string GetUserName() { return SteamFriends.GetPersonaName(); }
}
