/*
 * Exposes a read-only root Transform for the object that can be selected.
 */
using UnityEngine;

public interface ISelectable
{
    Transform Root { get; }
}
