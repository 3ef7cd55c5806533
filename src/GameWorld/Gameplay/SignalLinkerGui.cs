/*
 * Keeps every instance in a static list so that the static Open and Close can spawn or despawn a
 * pooled SignalLinkerMenu for each linked object. Receiver and sender linkers obtain the instance
 * through Create and each set their own field on it. LinkCanvas calls Open when link mode starts
 * and Close when it ends.
 */
using System.Collections.Generic;
using Rotorz.Tile;
using SOLVAZO.LevelEditor;
using UnityEngine;

public sealed class SignalLinkerGui : BaseComponent
{
    /// <summary>
    /// Instances are added on awake and never removed here, so destroyed entries stay in the list
    /// and are skipped by the null checks in Open and Close.
    /// </summary>
    private static readonly List<SignalLinkerGui> Linkers = new List<SignalLinkerGui>();

    public SignalReceiverLinker ReceiverLinker;
    public SignalSenderLinker SenderLinker;

    private SignalLinkerMenu menu;

    protected override bool OverrideExecutionMode(out Execution.Mode mode)
    {
        mode = Execution.Mode.Edition;
        EditorVisibility = Visibility.Visible;

        return true;
    }

    public static SignalLinkerGui Create(GameObject go)
    {
        return go.GetComponentSafe<SignalLinkerGui>();
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        Linkers.Add(this);
    }

    public void SetActive(bool active)
    {
        if (active)
        {
            LinkCanvas canvas = LinkCanvas.Instance;
            Transform canvasTransform = canvas.transform;

            menu = ComponentSingleton<EditorPoolManager>.Instance.Spawn(canvas.SignalMenuPrefab, canvasTransform);
            // The menu is placed at this object's world position on the link canvas.
            menu.transform.position = transform.position;
            menu.Show(ReceiverLinker, SenderLinker);
        }
        else
        {
            // When no menu was spawned, deactivating does nothing.
            if (menu != null)
            {
                ComponentSingleton<EditorPoolManager>.Instance.Despawn(menu);
            }
        }
    }

    public static void Open()
    {
        foreach (SignalLinkerGui linker in Linkers)
        {
            if (linker != null)
            {
                linker.SetActive(true);
            }
        }
    }

    public static void Close()
    {
        foreach (SignalLinkerGui linker in Linkers)
        {
            if (linker != null)
            {
                linker.SetActive(false);
            }
        }
    }
}
