/*
 * Saves a decor layer's name, position, sorting counter and decors. Loading restores the name and
 * counter and repaints each saved decor through LevelLoaderManager in ascending sorting order.
 * Each painted decor then gets its saved component values back.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable class based on DecorSystem.
/// </summary>
public class SerializableDecorSystem : SerializableLayer
{
    public List<SerializableDecor> Decors;
    public int CurrentSortingOrder = 0;

    public SerializableDecorSystem()
    {
    }

    public SerializableDecorSystem(DecorSystem decorSystem)
    {
        Name = decorSystem.name;
        Position = decorSystem.transform.position;
        CurrentSortingOrder = decorSystem.CurrentSortingOrder;
        Decors = new List<SerializableDecor>();
        foreach (Decor d in decorSystem.Decors.Values)
        {
            try
            {
                var decor = new SerializableDecor(d);
                Decors.Add(decor);
            }
            catch (System.Exception e)
            {
                // A decor that fails to save is logged and left out, and the rest of the layer is
                // still saved.
                Debug.LogErrorFormat("Cannot save decor {0} in {1}: {2}", d, Name, e.ToString());
            }
        }
    }

    public void SetDecorSystemData(DecorSystem decorSystem, LevelLoaderManager levelLoader)
    {
        decorSystem.name = this.Name;
        decorSystem.CurrentSortingOrder = this.CurrentSortingOrder;
        // Sorts the saved list in place, so decors are painted from lowest to highest sorting
        // order.
        Decors.Sort((a, b) => { return a.SortingOrder.CompareTo(b.SortingOrder); });
        foreach (SerializableDecor sd in this.Decors)
        {
            sd.DecorSystem = decorSystem;
            // Decors whose guid the loader does not know are skipped.
            if (levelLoader.Decors.ContainsKey(sd.Guid))
            {
                var le = levelLoader.Decors[sd.Guid];
                
                //Check if this decor is paintable on this layer
                if (!le.IsPaintable(decorSystem.Layer) && !BitMask.HasMultipleValues((int)le.AllowedDecorSystems))
                {
                    
                    DecorSystem decorLayer = levelLoader.DecorSystems[le.AllowedDecorSystems];
                    
                    sd.DecorSystem = decorLayer;
                }

                Decor decor = levelLoader.PaintDecor(sd.DecorSystem, sd.Guid, le, sd.Position, sd.SortingOrder, sd.HFlip, sd.VFlip);
                if (decor != null)
                {
                    // The painted decor is a fresh object, so saved component values are applied
                    // to it afterwards.
                    sd.ObjectData.SetGameObjectValues(decor.GameObject, true);
                }
            }
        }
    }
}
