/*
 * Blocker choice menu over a zombie. Open stores the mutation, subscribes to the target's health
 * and stops time. The three buttons either apply a left or right block through BlockerMutation or
 * cancel the transformation, and each ends in Close. A static list shared by all instances tracks
 * the open menu when only one blocker menu is allowed, and it is emptied on despawn, destroy and
 * scene load.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class BlockerMenu : BehaviourMenu<ZombieBehaviour>
{
    private BlockerMutation blockerMutation;
    /// <summary>
    /// Shared by every instance; filled only while DisallowMultipleBlockerMenu is on, where it
    /// holds just the menu opened last.
    /// </summary>
    private static List<BlockerMenu> openMenus = new List<BlockerMenu>();
    
    protected override void InitButtons()
    {
        base.InitButtons();
        Buttons[0].onClick.AddListener(BlockLeft);
        Buttons[1].onClick.AddListener(BlockRight);
        Buttons[2].onClick.AddListener(Cancel);
    }

    protected override void OnCreate()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    
    public void Open(BlockerMutation mutation, CharacterBehaviour behaviour)
    {
        if(GameSettings.Current.DisallowMultipleBlockerMenu)
        {
            //Close any menu open before opening a new one
            for (int i = 0; i < openMenus.Count; i++)
            {
                // Each earlier menu is cancelled, which also cancels its target's transformation,
                // before this menu takes the slot.
                openMenus[i].Cancel();
            }

            openMenus.Clear();
            openMenus.Add(this);
        }

        // The base Open sets TargetBehaviour, which must happen before the health subscription
        // that reads it.
        Open(behaviour as ZombieBehaviour);
        TargetBehaviour.Health.OnHealthChanged += OnHealthChanged;
        blockerMutation = mutation;
        StopTime();
    }

    private void OnHealthChanged(float previousHp, float currentHp, DamageType dmgType)
    {
        // Closes the menu once the target's health reaches zero or below, e.g. when it drops from
        // 5 to 0.
        if(currentHp <= 0)
            Close();
    }

    public override void Close()
    {
        if(gameObject.activeInHierarchy)
        {
            blockerMutation = null;
            ResumeTime();
            // Unsubscribes before base.Close clears TargetBehaviour, since after that the handler
            // could no longer be removed.
            if(TargetBehaviour != null)
                TargetBehaviour.Health.OnHealthChanged -= OnHealthChanged;
            base.Close();
        }
    }

    private void BlockLeft()
    {
        blockerMutation.Block(TargetBehaviour as BlockerBehaviour, BlockerEffect.Direction.Left);
        // The block is applied first, then the mutation is consumed and the menu is closed.
        ComponentSingleton<MutationSelector>.Instance.ConsumeMutation(MutationType.None, MutationType.Overlord);
        Close();
    }

    private void BlockRight()
    {
        blockerMutation.Block(TargetBehaviour as BlockerBehaviour, BlockerEffect.Direction.Right);
        ComponentSingleton<MutationSelector>.Instance.ConsumeMutation(MutationType.None, MutationType.Overlord);
        Close();
    }

    private void Cancel()
    {
        if(TargetBehaviour != null)
            TargetBehaviour.Mutation.CancelTransformation();
        
        Close();
    }

    public void OnDespawned()
    {
        openMenus.Clear();
    }
 
    public void OnDestroy()
    {
        openMenus.Clear();
    }

    public void OnSceneLoaded(Scene arg0, LoadSceneMode loadSceneMode)
    {
        openMenus.Clear();
    }
}
