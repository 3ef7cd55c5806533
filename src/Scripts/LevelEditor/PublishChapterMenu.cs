/*
 * Lets the user pick a custom chapter, edit its description, visibility and cover, and publish it
 * to the Steam Workshop or to a local folder. OnCreate wires the buttons and dropdowns and starts
 * on the Workshop destination, Start fills the chapter list over several frames, and SelectChapter
 * loads the chosen chapter into the form and runs validation, which gates the publish button.
 * Publishing saves the chapter, locks the main group and subscribes to PublishManager's progress
 * and completion events. The completion handler unsubscribes them, and CompletePublish unlocks the
 * form. The cover is a PNG named after the chapter in the current chapters folder.
 */
using System;
using System.IO;
using System.Collections;

using uFileBrowser;

using UIWidgets;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Steamworks;

namespace SOLVAZO.LevelEditor
{
	public class PublishChapterMenu : BaseComponent
	{
		/// <summary>
		/// SelectDestination casts the dropdown index straight to this enum, so option 0 means
		/// Workshop and option 1 means Local.
		/// </summary>
		private enum PublishDestination
		{
			SteamWorkshop,
			Local
		}

		[SerializeField]
		[FormerlySerializedAs("group")]
		private CanvasGroup mainGroup;
		[SerializeField]
		private CanvasGroup chapterGroup;
		[SerializeField]
		private ListView chapterList;
		[SerializeField]
		private Dropdown destinationDropdown;
		[SerializeField]
		private GameObject destinationContainer;
		[SerializeField]
		private Button publishButton;
		[SerializeField]
		private Text publishText;
		[SerializeField]
		private Progressbar progressBar;
		[SerializeField]
		private InputField titleField;
		[SerializeField]
		private InputField descriptionField;
		[SerializeField]
		private Dropdown visibilityDropdown;
		[SerializeField]
		private Button agreementLinkButton;
		[SerializeField]
		private Dialog dialog;

		[SerializeField]
		private ChapterValidatorMenu chapterValidator;

		[SerializeField]
		private FileBrowser fileBrowser;
		[SerializeField]
		private Button coverButton;
		[SerializeField]
		private Button removeCoverButton;
		[SerializeField]
		private Texture2D defaultCoverTexture;
		[SerializeField]
		private RawImage coverImage;
		[SerializeField]
		private GameObject warningContainer;
		[SerializeField]
		private Text warningText;

		[SerializeField]
		private Button validationButton;

		[SerializeField]
		private GameObject contestContainer;
		[SerializeField]
		private Toggle contestToggle;
		[SerializeField]
		private Button contestLinkButton;

		/// <summary>
		/// Set by SelectChapter; the cover, contest and publish actions dereference it, so they
		/// expect a chapter to be selected first.
		/// </summary>
		private Chapter selectedChapter;
		private PublishDestination destination;

		protected override void OnCreate()
		{
			// Switches LevelManager to editor custom levels before any chapter lookups in this
			// menu.
			LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;
			validationButton.gameObject.SetActive(false);
			
			// Listeners are removed before being added so repeated OnCreate calls do not attach
			// the handlers twice.
			chapterList.OnSelect.RemoveAllListeners();
			chapterList.OnSelect.AddListener(SelectChapter);
			if (chapterList.GetItemsCount() > 0)
			{
				chapterList.DeselectCurrent();
			}

			// Hides the chapter form until SelectChapter sets alpha back to 1.
			chapterGroup.alpha = 0f;

			publishButton.onClick.RemoveAllListeners();
			publishButton.onClick.AddListener(PublishChapter);
			validationButton.onClick.RemoveAllListeners();
			validationButton.onClick.AddListener(ShowChapterErrors);

			coverButton.onClick.RemoveAllListeners();
			coverButton.onClick.AddListener(ShowCoverFileBrowser);
			removeCoverButton.onClick.RemoveAllListeners();
			removeCoverButton.onClick.AddListener(RemoveCover);

			destinationDropdown.interactable = true;
			publishButton.interactable = true;
			validationButton.gameObject.SetActive(false);
            
            fileBrowser.gameObject.SetActive(false);
            fileBrowser.OnSubmit.AddListener(SetCover);

			destinationContainer.SetActive(true);
			destinationDropdown.onValueChanged.RemoveAllListeners();
			destinationDropdown.onValueChanged.AddListener(SelectDestination);

			contestContainer.SetActive(false);
			contestLinkButton.onClick.RemoveAllListeners();
			contestLinkButton.onClick.AddListener(ShowContest);
			
			// Applies the Workshop label and agreement link as the starting state without changing
			// the dropdown's own value.
			SelectDestination(0);
		}

		private void Start()
		{
			LoadChapterList();
		}

		private void ShowCoverFileBrowser()
		{
			fileBrowser.gameObject.SetActive(true);
		}

		/// <summary>
		/// Copies the chosen file over any existing cover for this chapter (overwrite is true),
		/// then reloads the preview from the copy.
		/// </summary>
		private void SetCover(string filePath)
		{
			warningContainer.SetActive(false);

			// Get path to chapter
			string coverPath = LevelManager.CurrentChaptersPath + "/" + selectedChapter.Name + ".png";
			File.Copy(filePath, coverPath, true);
			LoadCover(coverPath);
		}

		private void LoadCover(string coverPath)
		{
			warningContainer.SetActive(false);
			// Load picture
			if (File.Exists(coverPath))
			{
				// The 2x2 size is only a starting size; LoadImage resizes the texture to the
				// decoded image.
				byte[] bytes = File.ReadAllBytes(coverPath);
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(bytes);
				texture.LoadImage(texture.EncodeToPNG());
				texture.filterMode = FilterMode.Point;
				coverImage.texture = texture;

				// Check size default ratio is 59/71
				float ratio = texture.width / (float)texture.height;
				// When width/height differs from 59/71 by more than 0.0001, a warning appears but
				// the cover is still used. For example, 590x710 matches exactly, while 600x710
				// gives about 0.845 against 0.831 and warns.
				if (Math.Abs(59 / 71f - ratio) > 0.0001f)
				{
					warningContainer.SetActive(true);
					warningText.text = "Texture size is " + texture.width + "x" + texture.height + ". The cover might look distorded in the chapter menu. Recommended ratio is 59/71.";
				}


				removeCoverButton.gameObject.SetActive(true);
			}
			else
			{
				// A missing cover file falls back to the default cover.
				RemoveCover();
			}
		}

		/// <summary>
		/// Deletes the chapter's cover file if present, then shows defaultCoverTexture and hides
		/// the remove button and the warning.
		/// </summary>
		private void RemoveCover()
		{
			// Get path to chapter
			string coverPath = LevelManager.CurrentChaptersPath + "/" + selectedChapter.Name + ".png";

			// Delete file if exists
			if (File.Exists(coverPath))
			{
				File.Delete(coverPath);
			}

			// Set default cover

			coverImage.texture = null;
			removeCoverButton.gameObject.SetActive(false);
			coverImage.texture = defaultCoverTexture;

			warningContainer.SetActive(false);
			warningText.text = "";
		}

		private void SetContestMode(bool contest)
		{
			selectedChapter.InContest = contest;

			// Re-runs validation so the publish button reflects the new contest flag.
			Validate();
		}

		private void ShowChapterErrors()
		{
			chapterValidator.Show();
		}

		private void SelectDestination(int value)
		{
			destination = (PublishDestination)value;

			switch (destination)
			{
				case PublishDestination.SteamWorkshop:
					agreementLinkButton.gameObject.SetActive(true);
					publishText.text = "Publish chapter to Steam Workshop";
					break;
				case PublishDestination.Local:
					agreementLinkButton.gameObject.SetActive(false);
					publishText.text = "Publish chapter to local folder";
					break;
			}
		}

		/// <summary>
		/// Dispatches on the destination last chosen in the dropdown.
		/// </summary>
		private void PublishChapter()
		{
			switch (destination)
			{
				case PublishDestination.SteamWorkshop:
					PublishWorkshopChapter();
					break;
				case PublishDestination.Local:
					PublishLocalChapter();
					break;
			}
		}

		/// <summary>
		/// Saves the edits first, then locks the form; the two handlers added here are removed
		/// again in OnLocalPublishComplete.
		/// </summary>
		private void PublishLocalChapter()
		{
			LevelManager.SaveChapter(selectedChapter);
			mainGroup.interactable = false;
			progressBar.Value = 0;

			PublishManager.OnUpdateProgress += OnUpdateProgress;
			PublishManager.OnLocalPublishComplete += OnLocalPublishComplete;
			PublishManager.PublishLocalChapter(selectedChapter);
		}

		/// <summary>
		/// Saves the edits first, then locks the form; the handlers added here are removed again in
		/// OnWorkshopItemUpdated.
		/// </summary>
		private void PublishWorkshopChapter()
		{
			LevelManager.SaveChapter(selectedChapter);
			mainGroup.interactable = false;
			progressBar.Value = 0;

			PublishManager.OnUpdateProgress += OnUpdateProgress;
			PublishManager.OnWorkshopItemUpdated += OnWorkshopItemUpdated;
			PublishManager.PublishWorkshopChapter(selectedChapter);
		}

		private void OnUpdateProgress(int progress, int max)
		{
			progressBar.Value = progress;
			progressBar.Max = max;
		}

		/// <summary>
		/// success is not inspected; the form is unlocked either way.
		/// </summary>
		private void OnLocalPublishComplete(bool success)
		{
			PublishManager.OnUpdateProgress -= OnUpdateProgress;
			PublishManager.OnLocalPublishComplete -= OnLocalPublishComplete;
			StartCoroutine(CompletePublish());
		}

		private void OnWorkshopItemUpdated(SteamWorkshopManager.ItemUpdatedEventArgs itemUpdatedEventArgs)
		{
			PublishManager.OnUpdateProgress -= OnUpdateProgress;
			PublishManager.OnWorkshopItemUpdated -= OnWorkshopItemUpdated;

			if (itemUpdatedEventArgs.Success)
			{
				// On success the chapter is marked published, Id and SteamWorkshopId both take the
				// Workshop file id, and the chapter is saved again so the id persists.
				selectedChapter.Published = true;
				selectedChapter.Id = selectedChapter.SteamWorkshopId = itemUpdatedEventArgs.Item.FileId.m_PublishedFileId;
				LevelManager.SaveChapter(selectedChapter);

				// Opens the legal agreement page when Steam reports it still has to be accepted;
				// the item page overlay opens afterwards regardless.
				if (itemUpdatedEventArgs.Result.m_bUserNeedsToAcceptWorkshopLegalAgreement)
				{
					ShowWorkshopAgreement();
				}

				SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + itemUpdatedEventArgs.Item.FileId);
			}
			else
			{
				Debug.LogError("Failed to publish to workshop " + itemUpdatedEventArgs.Result.m_eResult);
				dialog.Template()
					.Show("Failed to publish chapter to the Workshop",
						"Error: " + itemUpdatedEventArgs.Result.m_eResult,
						new DialogActions {{"Ok", Dialog.Close}},
						"Ok", null, null, true, null, new Color(0f, 0f, 0f, 0.75f));
			}
			// Runs on both success and failure so the form is always unlocked.
			StartCoroutine(CompletePublish());
		}

		/// <summary>
		/// Fills the bar and unlocks the form at once; the five-second wait after that is followed
		/// by no further step.
		/// </summary>
		private IEnumerator CompletePublish()
		{
			progressBar.Value = progressBar.Max;
			mainGroup.interactable = true;

			yield return Wait.ForFiveSeconds;
		}

		// Listing

		public void LoadChapterList()
		{
			// Cancels an unfinished load, and also any other coroutine on this component such as
			// CompletePublish's wait.
			StopAllCoroutines();
			StartCoroutine(LoadChapterAsync());
		}

		private IEnumerator LoadChapterAsync()
		{
			yield return null;
			chapterList.Clear();
			var chapters = LevelManager.GetChapters();
			for (int i = 0; i < chapters.Count; i++)
			{
                Chapter chapter = chapters[i];
				chapterList.Add(chapter.Name);

				// Scroll - do not remove this, will not work otherwise.
				if (i % 8 == 0)
				{
					// Yields on i = 0, 8, 16 and so on, so with 20 chapters it yields after items
					// 0, 8 and 16.
					yield return null;
				}
			}
		}

		// Selection

		private void SelectChapter(int index, ListViewItem item)
		{
			// Ignores selections while a publish is running, because mainGroup stays
			// non-interactable until CompletePublish.
			if (!mainGroup.interactable)
			{
				return;
			}
			
			string itemToSelect = chapterList.DataSource[index];
			selectedChapter = LevelManager.GetChapterByName(itemToSelect, false);

			chapterGroup.alpha = 1f;
			titleField.text = selectedChapter.Title.Content;
			descriptionField.text = selectedChapter.Description;
			descriptionField.onValueChanged.RemoveAllListeners();
			descriptionField.onValueChanged.AddListener(EditChapterDescription);

			// The contest flag is cleared on every selection, before validation runs.
			selectedChapter.InContest = false;

			visibilityDropdown.value = (int) selectedChapter.Visibility;
			visibilityDropdown.onValueChanged.RemoveAllListeners();
			visibilityDropdown.onValueChanged.AddListener(EditChapterVisibility);
			agreementLinkButton.onClick.RemoveAllListeners();
			agreementLinkButton.onClick.AddListener(ShowWorkshopAgreement);

			Validate();

			// Shows the chapter's existing cover, or the default cover when no file exists.
			LoadCover(LevelManager.CurrentChaptersPath + "/" + selectedChapter.Name + ".png");
		}

		/// <summary>
		/// Publishing is enabled only when chapterValidator passes; otherwise the validation button
		/// appears so the errors can be shown.
		/// </summary>
		private void Validate()
		{
			bool validate = chapterValidator.Validate(selectedChapter, true);
			if (validate)
			{
				validationButton.gameObject.SetActive(false);
				publishButton.interactable = true;
				return;
			}

			validationButton.gameObject.SetActive(true);
			publishButton.interactable = false;
		}

		private void EditChapterVisibility(int visibility)
		{
			if (selectedChapter != null)
			{
				// Casts the dropdown index straight to Steam's visibility enum, so the option
				// order must follow that enum's values.
				selectedChapter.Visibility = (ERemoteStoragePublishedFileVisibility)visibility;
			}
		}

		private void EditChapterDescription(string text)
		{
			if (selectedChapter != null)
			{
				selectedChapter.Description = text;
			}
		}

		private void ShowWorkshopAgreement()
		{
			SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/workshop/workshoplegalagreement");
		}

		private void ShowContest()
		{
			SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/games/416680/announcements/detail/2360310008992636551");
		}

		public void Quit()
		{
			// Unloads the scene named EditorPublishScene.
			SceneManager.UnloadSceneAsync("EditorPublishScene");
		}
	}
}
