/*
 * Runs mouse-hover selection over characters each frame. It finds 2D colliders under the cursor on
 * ClicLayer, picks one CharacterSelection, and sends it enter, over and exit notifications,
 * polling the "Mutate Zombie" action while a target is hovered. When several characters overlap,
 * the "Cycle Selection" action steps through the filtered candidates. Otherwise the current target
 * is kept if it is still a candidate, or else the one nearest the mouse is taken. A separate
 * registry of ISelectable per SelectionType lets the camera jump to the nearest one of a type.
 */
using C5;
using DG.Tweening;
using Framework;
using Framework.Inputs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SpawnPool = PathologicalGames.SpawnPool;

public class CharacterSelectionManager : ComponentSingleton<CharacterSelectionManager>
{
    /// <summary>
    /// Sets the size of the hits buffer allocated in OnAwake; OverlapPointNonAlloc fills at most
    /// that many, so colliders beyond it are not seen.
    /// </summary>
    [ReadOnly]
    public int MaxCharacterCount = 20;

    public LayerMask ClicLayer;

    [SerializeField]
    Camera camera;

    UserAction mutateAction;
    UserAction cycleAction;

    /// <summary>
    /// Static gate that CursorManager.ShowCursor also writes; while it is false, Update exits the
    /// current target every frame.
    /// </summary>
    public static bool AllowSelection;

    /// <summary>
    /// Cleared at the start of each Update and set again only when a target is entered or hovered,
    /// so it describes the current frame.
    /// </summary>
    public static bool SelectingCharacter;

    /// <summary>
    /// Position of currentTarget in selections; SendMouseEnter stores it and CycleSelection
    /// advances from it.
    /// </summary>
    int currentTargetIndex = 0;

    readonly List<CharacterSelection> selections = new List<CharacterSelection>(20);

    /// <summary>
    /// Characters excluded from hovering through IgnoreSelection.
    /// </summary>
    readonly System.Collections.Generic.HashSet<CharacterSelection> ignored = new System.Collections.Generic.HashSet<CharacterSelection>();

    CharacterSelection currentTarget;
    /// <summary>
    /// Recorded at the end of every Update, so IsCurrentTargetMoving compares against the previous
    /// frame.
    /// </summary>
    Vector3 currentTargetLastPosition;

    Ray ray;

    Vector3 mouseWorldCoord;

    Collider2D[] hits;

    bool showSelection = true;

    readonly Dictionary<SelectionType, HashedArrayList<ISelectable>> registeredCharacters = new Dictionary<SelectionType, HashedArrayList<ISelectable>>();

    protected override void OnAwake()
    {
        base.OnAwake();
        AllowSelection = true;
        // The buffer is sized once, so changing MaxCharacterCount after Awake does not resize it.
        hits = new Collider2D[MaxCharacterCount];

        cycleAction = InputManager.Instance.CurrentContext.GetAction("Cycle Selection");

        mutateAction = InputManager.Instance.CurrentContext.GetAction("Mutate Zombie");
        mutateAction.SetCallback(SendMutateEvent);

        MutationSelector.OnMutationDeselected += SendMouseExit;
    }

    public void Reset()
    {
        currentTarget = null;
        currentTargetIndex = 0;
        SelectingCharacter = false;
    }

    public void IgnoreSelection(GameObject selection, bool ignore)
    {
        Character character;
        // Only objects with a Character component affect the ignore set, and the set stores that
        // character's Selection component.
        if (selection.GetComponent(out character))
        {
            if (ignore)
            {
                ignored.Add(character.Components.Selection);
                // A hovered target that becomes ignored is exited at once instead of on the next
                // frame.
                if (currentTarget == character.Components.Selection)
                {
                    SendMouseExit();
                }
            }
            else
            {
                ignored.Remove(character.Components.Selection);
            }
        }
    }

    void Update()
    {
        SelectingCharacter = false;

        // Hovering needs the static gate, no camera drag and a usable mouse; when any of these
        // fails, the current target is exited.
        if (AllowSelection && !CameraScroll.IsDragging && MouseHelper.IsMouseUseable())
        {
            ray = camera.ScreenPointToRay(Input.mousePosition);
            mouseWorldCoord = camera.ScreenToWorldPoint(Input.mousePosition);

            var hitCount = Physics2D.OverlapPointNonAlloc(ray.origin, hits, ClicLayer);

            if (hitCount > 0)
            {
                CharacterSelection newTarget = null;
                var newTargetIndex = 0;
                // A single hit skips FilterSelections and CanBeSelected, and is rejected only when
                // it lacks a CharacterSelection or is ignored.
                if (hitCount == 1)
                {
                    if (hits[0].gameObject.GetComponent(out newTarget))
                    {
                        if (ignored.Contains(newTarget))
                        {
                            newTarget = null;
                        }
                    }
                }
                else
                {
                    FilterSelections(hitCount);
                    // Cycling wins first; otherwise the current target is kept if listed, else the
                    // smallest squared distance from mouse to Center wins, e.g. candidates at 4
                    // and 1 with no current target pick the second.
                    if (!CycleSelection(ref newTarget, ref newTargetIndex))
                    {
                        var shortesDistance = float.MaxValue;
                        for (var index = 0; index < selections.Count; index++)
                        {
                            var selection = selections[index];
                            if (selection == currentTarget)
                            {
                                newTargetIndex = index;
                                newTarget = selection;
                                break;
                            }

                            var selectionPos = selection.Center;
                            var selectionDistance = (mouseWorldCoord - selectionPos).sqrMagnitude;
                            if (selectionDistance < shortesDistance)
                            {
                                newTargetIndex = index;
                                newTarget = selection;
                                shortesDistance = selectionDistance;
                            }
                        }
                    }
                }

                // When no candidate survives, such as when all hits are ignored, the previous
                // target is neither exited nor refreshed this frame.
                if (newTarget != null)
                {
                    if (currentTarget != newTarget)
                    {
                        if (currentTarget != null)
                        {
                            SendMouseExit();
                        }

                        SendMouseEnter(newTarget, newTargetIndex);
                    }

                    SendMouseOver();
                    // Because the mutate action is polled only here, its SendMutateEvent callback
                    // runs only while currentTarget is set.
                    mutateAction.Update();
                }
            }
            else
            {
                SendMouseExit();
            }
        }
        else
        {
            SendMouseExit();
        }

        currentTargetLastPosition = currentTarget != null ? currentTarget.transform.position : Vector3.zero;
    }

    /// <summary>
    /// Rebuilds selections from the first hitCount hits, keeping non-ignored characters that pass
    /// CanBeSelected. If none pass, one non-ignored fallback is kept: the current target when it
    /// was hit, otherwise the first hit. For example, hits A and B that both fail CanBeSelected,
    /// with B as the current target, give [B].
    /// </summary>
    private void FilterSelections(int hitCount)
    {
        selections.Clear();
        CharacterSelection fallback = null;

        for (var hitIndex = 0; hitIndex < hitCount; hitIndex++)
        {
            CharacterSelection character;
            if (hits[hitIndex].gameObject.GetComponent(out character)
                && !ignored.Contains(character))
            {
                if (fallback == null || character == currentTarget)
                {
                    fallback = character;
                }
                if (character.CanBeSelected() && !ignored.Contains(character))
                {
                    selections.Add(character);
                }
            }
        }

        if (hitCount > 0 && selections.Count == 0 && fallback != null)
        {
            selections.Add(fallback);
        }
    }

    private bool IsCurrentTargetMoving()
    {
        return currentTarget != null && currentTargetLastPosition != currentTarget.transform.position;
    }

    /// <summary>
    /// When the cycle action is active, moves currentTargetIndex one step with wraparound and
    /// returns that candidate, e.g. 3 candidates at index 2 go to 0. It returns false without
    /// touching the outputs when the action is not active.
    /// </summary>
    bool CycleSelection(ref CharacterSelection newTarget, ref int newTargetIndex)
    {
        if (selections.Count > 0 && currentTargetIndex >= 0 && cycleAction.IsActive())
        {
            currentTargetIndex++;

            if (currentTargetIndex >= selections.Count)
            {
                currentTargetIndex = 0;
            }

            selections[currentTargetIndex].gameObject.GetComponent(out newTarget);
            newTargetIndex = currentTargetIndex;
            return true;
        }

        return false;
    }

    public void RegisterSelection(SelectionType selectionType, ISelectable selectable)
    {
        if (!registeredCharacters.ContainsKey(selectionType))
        {
            registeredCharacters.Add(selectionType, new HashedArrayList<ISelectable>());
        }

        // Lists are created per type on first registration, and a type with no list is ignored on
        // unregister.
        registeredCharacters[selectionType].Add(selectable);
    }

    public void UnregisterSelection(SelectionType selectionType, ISelectable selectable)
    {
        if (registeredCharacters.ContainsKey(selectionType))
        {
            registeredCharacters[selectionType].Remove(selectable);
        }
    }

    public void ShowClosestZombie()
    {
        ShowClosestSelection(SelectionType.Zombie);
    }

    public void ShowClosestHuman()
    {
        ShowClosestSelection(SelectionType.Human);
    }

    public void ShowClosestTarget()
    {
        ShowClosestSelection(SelectionType.Target);
    }

    public void ShowClosestExit()
    {
        ShowClosestSelection(SelectionType.Exit);
    }

    /// <summary>
    /// Acts only when the level allows scrolling. It picks the registered selectable whose Root is
    /// nearest in 2D to the main camera and has CameraScroll look at it. With &lt;=, a tie goes to
    /// the later index, and an empty list moves nothing.
    /// </summary>
    public void ShowClosestSelection(SelectionType selectionType)
    {
        if (LevelSettings.Instance.AllowScrolling)
        {
            HashedArrayList<ISelectable> characters;
            if (registeredCharacters.ContainsKey(selectionType))
            {
                characters = registeredCharacters[selectionType];
            }
            else
            {
                return;
            }

            var smallestDistance = float.MaxValue;
            var closestIndex = -1;
            for (var index = 0; index < characters.Count; ++index)
            {
                var zombie = characters[index];
                var zombiePos = zombie.Root;
                var distance = Vector2.Distance(CameraManager.Instance.MainCamera.transform.position, zombiePos.position);
                if (distance <= smallestDistance)
                {
                    smallestDistance = distance;
                    closestIndex = index;
                }
            }

            if (closestIndex >= 0)
            {
                CameraScroll.Instance.LooAt(characters[closestIndex].Root, 0.3f, false, false);
            }
        }
    }

    public void ShowSelection(bool show)
    {
        // Exiting before clearing the flag lets the target still get its exit notification.
        if (!show)
        {
            SendMouseExit();
        }

        showSelection = show;
    }

    /// <summary>
    /// Hides MonoBehaviour.enabled behind a property that reads and writes base.enabled.
    /// </summary>
    public new bool enabled
    {
        get { return base.enabled; }
        set { base.enabled = value; }
    }

    public void SetActive(bool state)
    {
        // Only a switch from enabled to disabled exits the target, while Reset then clears the
        // target, index and flag in both cases.
        if (enabled && !state)
        {
            SendMouseExit();
        }

        enabled = state;
        Reset();
    }

    void SendMouseExit()
    {
        // The notification is skipped while selection is hidden, but the target is cleared
        // regardless.
        if (currentTarget != null && showSelection)
        {
            currentTarget.OnMouseExitObject();
        }

        currentTarget = null;
    }

    void SendMouseEnter(CharacterSelection newTarget, int newTargetIndex)
    {
        SelectingCharacter = true;
        currentTargetIndex = newTargetIndex;
        currentTarget = newTarget;

        if (showSelection)
        {
            currentTarget.OnMouseEnterObject();
        }
    }

    void SendMouseOver()
    {
        SelectingCharacter = true;
        if (currentTarget != null && showSelection)
        {
            currentTarget.OnMouseOverObject();
        }
    }

    void SendMutateEvent(float f)
    {
        // The target gets showSelection and is then exited, so the next frame must hover it again.
        currentTarget.ReceiveMutation(showSelection);
        SendMouseExit();
    }

    void OnDestroy()
    {
        if (ApplicationClosing)
        {
            return;
        }

        MutationSelector.OnMutationDeselected -= SendMouseExit;
    }
}

/// <summary>
/// Equality comparer for SelectionType that compares enum values directly and hashes by their
/// integer value, shared through a lazily created instance.
/// </summary>
public class SelectionTypeComparer : IEqualityComparer<SelectionType>
{
    static SelectionTypeComparer instance;
    public static SelectionTypeComparer Instance { get { return instance ?? (instance = new SelectionTypeComparer()); } }

    public bool Equals(SelectionType x, SelectionType y)
    {
        return x == y;
    }

    public int GetHashCode(SelectionType type)
    {
        return (int)type;
    }
}
