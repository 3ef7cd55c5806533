/*
 * Indexed level entry whose equality and hash depend only on Id. Two entries with the same id
 * compare equal in the index collections even when their names or paths differ.
 */
using System;
using Rotorz.Tile;
using UnityEngine;
using C5;

[Serializable]
public class Level : IIndexedFile
{
    public ulong Id { get; set; }
    public string Name { get; set; }
    public string Path { get; set; }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        Level objLevel = obj as Level;
        return objLevel != null && objLevel.Id == this.Id;
    }
}
