namespace SOLVAZO.LevelEditor
{
	/// <summary>
	/// The state of the mouse button held down while painting or erasing in the editor.
	/// </summary>
	public struct EditorMouse
	{
		public bool IsPressed;
		public MouseButton ButtonPressed;
	}
}
