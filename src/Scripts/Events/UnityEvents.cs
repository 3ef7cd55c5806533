/*
 * Concrete serializable UnityEvent subclasses, one per payload type, let events carrying
 * collisions, primitives, vectors, transforms, tile indices, tile data or level elements be
 * serialized and wired in the inspector. ComboBoxEvent carries the same int payload as IntEvent,
 * and LayerElementEvent passes an int together with a LevelElement.
 */
using System;
using Rotorz.Tile;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Collision2DEvent : UnityEvent<Collision2D> { }

[Serializable]
public class BoolEvent : UnityEvent<bool> { }

[Serializable]
public class BoundsEvent : UnityEvent<Bounds> { }

[Serializable]
public class FloatEvent : UnityEvent<float> { }

[Serializable]
public class IntEvent : UnityEvent<int> { }

[Serializable]
public class ComboBoxEvent : UnityEvent<int> { }

[Serializable]
public class StringEvent : UnityEvent<string> { }

[Serializable]
public class Vector2Event : UnityEvent<Vector2> { }

[Serializable]
public class Vector3Event : UnityEvent<Vector3> { }

[Serializable]
public class TransformEvent : UnityEvent<Transform> { }

[Serializable]
public class GameObjectEvent : UnityEvent<GameObject> { }

[Serializable]
public class TileEvent : UnityEvent<TileIndex> { }

[Serializable]
public class TileDataEvent : UnityEvent<TileData> { }

[Serializable]
public class LayerElementEvent : UnityEvent<int, LevelElement> { }

[Serializable]
public class LevelElementEvent : UnityEvent<LevelElement> { }
