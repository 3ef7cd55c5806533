namespace Framework.Inputs
{
	/// <summary>
	/// Saves and loads the player's input bindings, one input per context, action and index.
	/// </summary>
	public interface IInputSerializer
	{
		void Initialize();

		void SetInput(string contextName, string actionName, int index, BaseInput input);

		BaseInput GetInput(string contextName, string actionName, int index);

		void SaveToFile();

		bool LoadFromFile();
	}
}
