/*
 * Reads the current user's Steam ID once, during static initialization, and sets IsUserDev when
 * DevIds contains it.
 */
using System.Collections.Generic;

public static class UserManager
{
    private static readonly HashSet<ulong> DevIds = new HashSet<ulong> {
        76561197970625955,
        76561198028705566,
        76561197967662485
    };

    public static readonly ulong UserId = ComponentSingleton<SteamManager>.Instance.GetUserIdentifier().m_SteamID;
    public static readonly bool IsUserDev = DevIds.Contains(UserId);
}
