/*
 * Declares an empty component singleton type that adds no members.
 */
using UnityEngine;

public class GameCenterManager : ComponentSingleton<GameCenterManager>
{
}
