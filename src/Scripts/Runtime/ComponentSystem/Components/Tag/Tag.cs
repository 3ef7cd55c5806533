/*
 * Flags enum: each of the eighteen tags after Untagged holds its own bit, from 1 up to 1 << 17, so
 * several tags combine into one int value.
 */
using System;

[Flags]
public enum Tag {
    Untagged = 0,
    Character = 1 << 0,
    Zombie = 1 << 1,
    Vip = 1 << 2,
    StaticCharacter = 1 << 3,
    Sneaky = 1 << 4,
    NoForce = 1 << 5,
    NoDanger = 1 << 6,
    CannotAttack = 1 << 7,
    IgnoreAttack = 1 << 8,
    Breakable = 1 << 9,
    Destructible = 1 << 10,
    Indestructible = 1 << 11,
    Interactable = 1 << 12,
    Decor = 1 << 13,
    SolidDecor = 1 << 14,
    SolidTerrain = 1 << 15,
    Vomit = 1 << 16,
    Tile = 1 << 17
}
