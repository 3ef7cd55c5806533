/*
 * Declares an empty component singleton that adds nothing to ComponentSingleton.
 */
namespace Assets.Scripts.Framework.Managers
{
	public class CoroutineManager : ComponentSingleton<CoroutineManager>
	{

	}
}
