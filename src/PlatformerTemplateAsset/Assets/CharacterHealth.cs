/*
 * Health component that also holds a reference to its Character, limited to one per GameObject.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class CharacterHealth : Health
{
    public Character Character;
}
