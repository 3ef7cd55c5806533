/*
 * Loads the "version" text asset from Resources once and serves its text, or an empty string if
 * the asset is missing.
 */
using UnityEngine;

public static class VersionManager
{
    static readonly string versionNumber;

    #region Constructor

    static VersionManager()
    {
        var tab = Resources.Load<TextAsset>("version");
        versionNumber = tab == null ? "" : tab.text;
    }

    #endregion

    #region Methods

    public static string GetCurrentVersion()
    {
        return versionNumber;
    }

    #endregion
}
