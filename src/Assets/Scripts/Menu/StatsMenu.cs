/*
 * Shows play time and completed challenge and level counts as text and progress sliders. They are
 * filled in OnCreate and filled again after ResetStats.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StatsMenu : BaseComponent
{
	[SerializeField] TextMeshProUGUI timePlayedText;

	[SerializeField] TextMeshProUGUI completedLevelsText;
	[SerializeField] Slider completedLevelsSlider;

	[SerializeField] TextMeshProUGUI completedChallengesText;
	[SerializeField] Slider completedChallengesSlider;

	protected override void OnCreate()
	{
		Initialize();
	}

	public void Start()
	{
		EscapeManager.Instance.RegisterEscape(Close);
	}

	public void OnDestroy()
	{
		if (ApplicationClosing)
		{
			return;
		}
		
		EscapeManager.Instance.UnregisterCurrent();
	}

	public void Close()
	{
		SceneNavigation.LoadMainMenu();
	}

	void Initialize()
	{
		timePlayedText.text = Timer.FormatTimeLetters(PlayerProgression.Current.TimePlayed);

		int max, current;

		PlayerProgression.Current.GetChallengeData(out max, out current);

		completedChallengesText.text = current + "/" + max;
		// The casts avoid integer division: for example, 3 of 12 gives 0.25. With max 0, the float
		// division gives NaN or infinity.
		completedChallengesSlider.value = (float) current / (float) max;

		// GetLevelData's first output lands in current and its second in max, and the lines below
		// show max over current, so the text reads second output / first output.
		PlayerProgression.Current.GetLevelData(out current, out max);

		completedLevelsText.text = max + "/" + current;
		completedLevelsSlider.value = (float) max / (float) current;
	}

	public void ResetStats()
	{
		PlayerProgression.Reset();
		Initialize();
	}
}
