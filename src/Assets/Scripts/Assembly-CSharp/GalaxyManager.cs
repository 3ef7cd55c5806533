/*
 * Declares an empty component singleton with no behaviour of its own.
 */
using UnityEngine;

public class GalaxyManager : ComponentSingleton<GalaxyManager>
{
}
