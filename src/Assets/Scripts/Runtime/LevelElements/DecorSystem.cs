/*
 * Keeps the decors of one decor layer both by GameObject instance id and in a list whose position
 * sets each decor's sorting order. After Reorder, the decor at index i has order short.MinValue +
 * i, so 32768 + order gives its index back. AddDecor inserts at the index derived from the
 * requested order, and RemoveDecor reorders the remaining decors. The move methods swap neighbours
 * and shift both orders by the same step. Layer, sorting and render settings are read from the
 * required DecorSystemLayer on the same object.
 */
using UnityEngine;
using Rotorz.Tile;
using System;
using System.Collections.Generic;


[RequireComponent(typeof(DecorSystemLayer))]
public class DecorSystem : BaseComponent
{
    public Dictionary<int,Decor> Decors { get; private set; }                   // dictionary of all the decor in the decor system
    DecorSystemLayer decorLayer;
    List<Decor> orderedDecor;
    /// <summary>
    /// Order counter. It starts at short.MinValue (-32768), which is the lowest value the setter
    /// allows.
    /// </summary>
    int sortingOrder = short.MinValue;
    
    public DecorSystemLayer.LayerType Layer { get { return this.decorLayer.DecorLayer; } } 
    public string SortingLayer { get { return this.decorLayer.SortingLayer; } set { this.decorLayer.SortingLayer = value; } }
    public int RenderLayer { get { return (int)this.decorLayer.RenderLayer; } }
    
    public int CurrentSortingOrder
    { 
        get { return this.sortingOrder; } 
        // Clamped to the short range, matching the range Reorder assigns.
        set { this.sortingOrder = Mathf.Clamp(value, short.MinValue, short.MaxValue); } 
    }
    
    public int GetNextSortingOrder()
    {
        // Post-increment: returns the current value, then advances it, for example -32768 and then
        // -32767. This path is not clamped.
        return this.sortingOrder++;
    }

    protected override void OnAwake()
    {
        // The collections and the layer component exist only once OnAwake has run.
        Decors = new Dictionary<int, Decor>();
        this.orderedDecor = new List<Decor>();
        this.decorLayer = GetComponent<DecorSystemLayer>();
    }
    
    public void Start()
    {
        // In edition mode, orders are compacted by list position when the component starts.
        if (Execution.SceneMode == Execution.Mode.Edition)
        {
            Reorder();
        }
    }


    public void RemoveDecor(Decor decor)
    {
        if (decor == null)
            return;
        
        // The decor leaves the list before Reorder so the gap closes. Example: removing index 1 of
        // three moves the last decor from -32766 to -32767.
        this.orderedDecor.Remove(decor);
        Reorder();
        Decors.Remove(decor.InstanceId);
    }
    
    public void Reorder()
    {
        int count = this.orderedDecor.Count;
        // With an empty list, the counter stays at short.MinValue. Otherwise it ends equal to the
        // last decor's order rather than one past it.
        this.sortingOrder = short.MinValue;
        
        for (int i = 0; i < count; i++)
        {
            this.orderedDecor[i].SortingOrder = short.MinValue + i;
        }
        
        if (count > 0)
          this.sortingOrder = this.orderedDecor[count-1].SortingOrder; 
    }

    //
    // GetDecor: get the tile decor for the given Gameobject
    //
    // instanceId -> instance id of the gameobject of the decor
    //
    public Decor GetDecor(int instanceId)
    {
        // The Dictionary indexer throws KeyNotFoundException for an unknown id.
        return Decors[instanceId];
    }
    
    /// <summary>
    /// Any exception, including a duplicate key from Decors.Add, is logged as a warning and gives
    /// null.
    /// </summary>
    public Decor AddDecor(GameObject go, string guid, int orderInLayer, bool hFlip, bool vFlip)
    {
        try
        {
            Decor decor = new Decor(this.gameObject.transform, go, guid, orderInLayer, hFlip, vFlip);
            Decors.Add(decor.InstanceId, decor);
            
            // Turns the order into a list position, for example -32766 gives 2, and passes it
            // through ClampIndex.
            int index = this.orderedDecor.ClampIndex(32768 + orderInLayer);
            
            // A position at or past the last element appends, so the new decor goes after the
            // current last one.
            if (index < this.orderedDecor.Count-1)
            { 
                this.orderedDecor.Insert(index, decor);
            }
            else
            {
                this.orderedDecor.Add(decor);
            }

            return decor;
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex + " - Ignoring this decor.");
            return null;
        }
    }

    
     //
    // IncrementDecorOrder: move the current tile decor toward the front or back of all tile decors
    //
    // go -> identify the decor from this gameobject
    // increment -> by how many steps do we increment (to the back or to the front ?)
    //
    void IncrementDecorOrder(GameObject go, int increment)
    {
        // Callers pass only 1 or -1. The decor's position is derived from its own current order,
        // and the neighbour at that position plus the step is the swap target.
        Decor decor = this.Decors[go.GetInstanceID()];
        int decorIndex = this.orderedDecor.ClampIndex(32768 + decor.SortingOrder);
        int destIndex = this.orderedDecor.ClampIndex(decorIndex+increment);
        
        if (decorIndex != destIndex)
        {
            Decor d = this.orderedDecor[decorIndex];
            this.orderedDecor[decorIndex] = this.orderedDecor[destIndex];
            this.orderedDecor[destIndex] = d;
            
            // After the swap, dA is the neighbour and dB the moved decor. Example with step 1 from
            // index 3: the neighbour goes from -32764 to -32765, and the decor goes from -32765 to
            // -32764, so both still match their new indices.
            Decor dA = this.orderedDecor[decorIndex];
            Decor dB = this.orderedDecor[destIndex];
            dA.SortingOrder -= increment;
            dB.SortingOrder += increment;
        }
    }

    
    public void IncrementDecorOrder(GameObject go)
    {
        this.IncrementDecorOrder(go, 1);
    }
    
    public void DecrementDecorOrder(GameObject go)
    {
        this.IncrementDecorOrder(go, -1);
    }
    
    /// <summary>
    /// Repeats one-step moves toward index 0, decorIndex - destIndex times. Each step recomputes
    /// the position from the updated order.
    /// </summary>
    public void MoveDecorToBack(GameObject go)
    {
        Decor decor = this.Decors[go.GetInstanceID()];
        int decorIndex = this.orderedDecor.ClampIndex(32768 + decor.SortingOrder);
        int destIndex = this.orderedDecor.ClampIndex(int.MinValue);

        if (decorIndex != destIndex)
        {
            for (int i = decorIndex; i > destIndex; i--)
            {
                this.IncrementDecorOrder(go, -1);
            }
        }
    }
    
    /// <summary>
    /// Same as MoveDecorToBack toward the last index, moving one step forward per iteration.
    /// </summary>
    public void MoveDecorToFront(GameObject go)
    {
        Decor decor = this.Decors[go.GetInstanceID()];
        int decorIndex = this.orderedDecor.ClampIndex(32768 + decor.SortingOrder);
        int destIndex = this.orderedDecor.ClampIndex(int.MaxValue);
        
        if (decorIndex != destIndex)
        {
            for (int i = decorIndex; i < destIndex; i++)
            {
                this.IncrementDecorOrder(go, 1);
            }
        }
    }
    
    /// <summary>
    /// Resets the counter and both collections, then destroys every child GameObject. Unity
    /// completes Destroy after the current frame's update rather than immediately.
    /// </summary>
    public void Clear()
    {
        this.sortingOrder = short.MinValue;
        this.Decors.Clear();
        this.orderedDecor.Clear();

        foreach (Transform child in this.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
