/*
 * One level button in the level menu. It holds the ids and texts of one chapter level container,
 * which LevelMenuManager fills in after instantiating it. When clicked while interactable, it
 * hands itself to the shared details panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LevelMenuItem : BaseComponent
{
	#region Fields

	[SerializeField] Image challenge;

	[SerializeField] Toggle button;

	[SerializeField]
	[FormerlySerializedAs("name")]
	TextMeshProUGUI title;

	[SerializeField] TextMeshProUGUI selected;

	#endregion

	#region Properties

	public ToggleGroup Group
	{
		set { button.group = value; }
	}

	public string Title
	{
		get { return title.text; }
		set
		{
			title.text = value;
			// Both labels get the same text, so the selected state shows the same name.
			selected.text = value;
		}
	}

	/// <summary>
	/// Mirrors button.interactable, so true means the button can be clicked; setting it false also
	/// hides the challenge mark.
	/// </summary>
	public bool Locked
	{
		get { return button.interactable; }
		set
		{
			if (!value)
			{
				challenge.enabled = false;
			}
			button.interactable = value;
		}
	}

	public bool ChallengeComplete
	{
		get { return challenge.enabled; }
		set { challenge.enabled = value; }
	}

	public ulong ChapterId { get; set; }

	public ulong StartLevelId { get; set; }

	public ulong MainLevelId { get; set; }

	public bool MainLevelPlayed { get; set; }

	public LocalizableString ChallengeTitle { get; set; }

	public LocalizableString Challenge { get; set; }
	public LocalizableString Objective { get; set; }

	public bool ShowControls { get; set; }

	public bool ShowMutationChart { get; set; }
	#endregion

	#region Methods

	/// <summary>
	/// Starts hidden and non-interactive until the manager sets ChallengeComplete and Locked.
	/// </summary>
	protected override void OnCreate()
	{
		challenge.enabled = false;
		button.interactable = false;
	}

	public void OnButtonClick()
	{
		if (button.interactable)
		{
			LevelMenuDetails levelMenuDetails = LevelMenuManager.Instance.LevelDetails;
			levelMenuDetails.LevelMenuItem = this;
			levelMenuDetails.SetVisible(true);
			// Turning the toggle on lets the ToggleGroup given through Group switch off the button
			// selected before it.
			button.isOn = true;
		}
	}

	#endregion
}
