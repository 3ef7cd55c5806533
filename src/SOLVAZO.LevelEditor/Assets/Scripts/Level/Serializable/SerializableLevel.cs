/*
 * Top-level save form of a level: its name, a version string and lists of saved tile systems,
 * decor systems and root game objects. The parameterized constructor always creates the three
 * lists and fills them from the given collections, so a null collection yields an empty list. The
 * parameterless constructor leaves every list null.
 */
using System.Collections.Generic;
using Rotorz.Tile;
using UnityEngine;

/// <summary>
/// Serializable form of a level.
/// </summary>
public class SerializableLevel
{
    public string Name;
    public List<SerializableTileSystem> TileSystems;
    public List<SerializableDecorSystem> DecorSystems;
    public List<SerializableGameObject> GameObjects;

    /// <summary>
    /// Stored with every instance unless a loaded value replaces it.
    /// </summary>
    public string LevelVersion = "0.4";

    public SerializableLevel()
    {
    }

    /// <summary>
    /// Serializable level.
    /// </summary>
    /// <param name="levelName">Level name.</param>
    /// <param name="tileSystems">Tile systems.</param>
    /// <param name="decorSystems">Decor systems.</param>
    /// <param name="gameObjects">Game objects.</param>
    public SerializableLevel(
        string levelName,
        IEnumerable<TileSystem> tileSystems,
        IEnumerable<DecorSystem> decorSystems,
        IEnumerable<GameObject> gameObjects)
    {
        Name = levelName;

        TileSystems = new List<SerializableTileSystem>();
        DecorSystems = new List<SerializableDecorSystem>();
        GameObjects = new List<SerializableGameObject>();

        // Serialize given TileSystems
        if (tileSystems != null)
        {
            foreach (TileSystem tileSystem in tileSystems)
            {
                TileSystems.Add(new SerializableTileSystem(tileSystem));
            }
        }

        // Serialize given DecorSystems
        if (decorSystems != null)
        {
            foreach (DecorSystem decorSystem in decorSystems)
            {
                DecorSystems.Add(new SerializableDecorSystem(decorSystem));
            }
        }

        // Serialize given GameObjects
        if (gameObjects != null)
        {
            foreach (GameObject go in gameObjects)
            {
                // Each object is saved with its children as a root, so it gets its own serial id
                // map.
                GameObjects.Add(new SerializableGameObject(go, true));
            }
        }
    }
}
