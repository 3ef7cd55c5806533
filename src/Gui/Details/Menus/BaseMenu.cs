/*
 * Abstract base for menus, holding one static flag shared by all menus that records whether time
 * was already stopped.
 */
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public abstract class BaseMenu : BaseComponent
{
    public static bool WasPaused { get; protected set; }
}
