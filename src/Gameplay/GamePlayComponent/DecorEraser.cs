/*
 * When destroyed, removes its Decor from the assigned decor system, if one is set.
 */
using UnityEngine;

public class DecorEraser : BaseComponent
{
    public Decor Decor;
    public DecorSystem Decors;

    private void OnDestroy()
    {
        if (Decors != null)
        {
            Decors.RemoveDecor(Decor);
        }
    }
}
