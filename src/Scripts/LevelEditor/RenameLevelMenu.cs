/*
 * Dialog that saves the current editor level under a new name, either renaming it or saving a
 * copy, according to the static SaveMode read in OnCreate. The LevelName setter filters typed
 * names through LevelManager.IsValidFilename and enables the button only for non-empty names.
 * RenameLevel trims the name, checks it, and asks before overwriting another level. ConfirmSave
 * does the save, then reloads the editor with the new level for SaveAs or updates the main menu's
 * name for Rename, and closes the scene.
 */
using UIWidgets;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace SOLVAZO.LevelEditor
{
	public class RenameLevelMenu : BaseComponent
	{
		public enum SaveType
		{
			Rename,
			SaveAs
		}

		/// <summary>
		/// Static, so it can be set from outside before this menu is created; OnCreate reads it to
		/// pick the labels.
		/// </summary>
		public static SaveType SaveMode;

		[SerializeField]
		private Text title;
		[SerializeField]
		private Text buttonText;
		[SerializeField]
		private InputField currentLevelNameField;
		[SerializeField]
		private InputField newLevelNameField;
		[SerializeField]
		private Button renameButton;
		[SerializeField]
		private Dialog dialog;

		private string currentLevelName;
		private string newLevelName;
		public string LevelName
		{
			get
			{
				return newLevelName;
			}
			set
			{
				// A rejected value restores the field to the last accepted name, so the input
				// never keeps an invalid string.
				if (LevelManager.IsValidFilename(value))
				{
					newLevelNameField.text = newLevelName = value;
				}
				else
				{
					newLevelNameField.text = newLevelName;
				}

				renameButton.interactable = newLevelName.Length != 0;
			}
		}

		protected override void OnCreate()
		{
			// Both names start as the current level's name.
			LevelName = currentLevelName = ComponentSingleton<LevelEditorUi>.Instance.LevelEditor.CurrentLevel.Name;
			currentLevelNameField.text = currentLevelName;

			switch (SaveMode)
			{
				case SaveType.Rename:
					buttonText.text = title.text = "Rename Level";
					break;
				case SaveType.SaveAs:
					buttonText.text = title.text = "Save Level As";
					break;
			}
			
		}

		public void RenameLevel()
		{
			// The trimmed name goes back through the setter, so it is checked again and written to
			// the field.
			LevelName = LevelName.Trim();
			if (!FileHelper.IsFileNameValid(LevelName))
			{
				ShowInvalidDialog();
				return;
			}
			if (IsLevelNameExists())
			{
				ShowOverrideDialog();
				return;
			}
			else
			{
				ConfirmSave();
			}
		}

		private bool IsLevelNameExists()
		{
			// A match with the current name that differs only in case counts as no clash, so
			// changing just the capitalisation does not prompt an overwrite.
			if (currentLevelName.ToLowerInvariant() == LevelName.ToLowerInvariant())
			{
				return false;
			}

			return LevelManager.IsLevelNameExists(LevelName, LevelManager.Mode);
		}

		private bool ConfirmSave()
		{
			// The third argument is true only for SaveAs.
			if (LevelManager.SaveLevelAs(ComponentSingleton<LevelEditorUi>.Instance.LevelEditor.CurrentLevel, newLevelName, SaveMode == SaveType.SaveAs))
			{
				if (SaveMode == SaveType.SaveAs)
				{
					var level = LevelManager.GetLevelByName(newLevelName);
					// For SaveAs the editor scene is reloaded with the new level passed under the
					// "level" parameter.
					ComponentSingleton<SceneLoader>.Instance.LoadNextScene("EditorMainScene", default(LoadingParameters),
						Parameters.Set(
							"level", level
						)
					);
				}
				else
				{
					ComponentSingleton<LevelEditorUi>.Instance.MainMenu.SetLevelName(newLevelName);
				}
			}

			// Closes the dialog whether or not SaveLevelAs returned true.
			Quit();
			return true;
		}

		public void Quit()
		{
			SceneManager.UnloadSceneAsync("EditorRenameLevelScene");
		}

		private void ShowOverrideDialog()
		{
			dialog.Template()
				.Show("Overwrite Existing Level?", "Another level with the same name already exist.",
					new DialogActions {{"Overwrite", ConfirmSave}, {"Cancel", Dialog.Close}},
					"Overwrite", null, null, true, null, new Color(0f, 0f, 0f, 0.75f));
		}

		private void ShowInvalidDialog()
		{
			dialog.Template()
				.Show("Invalid file name", "The file name entered is not valid.",
					new DialogActions {{"Ok", Dialog.Close}},
					"Overwrite", null, null, true, null, new Color(0f, 0f, 0f, 0.75f));
		}
	}
}
