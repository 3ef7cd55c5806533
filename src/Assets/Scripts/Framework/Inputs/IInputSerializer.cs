/*
 * Contract for storing inputs by context, action and index, with file save and load.
 */
namespace Framework.Inputs
{
	public interface IInputSerializer
	{
		void Initialize();

		void SetInput(string contextName, string actionName, int index, BaseInput input);

		BaseInput GetInput(string contextName, string actionName, int index);

		void SaveToFile();

		bool LoadFromFile();
	}
}
