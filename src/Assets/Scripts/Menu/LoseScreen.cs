/*
 * Shows the defeat panel: it blurs the camera, fills the chapter and level titles from the
 * end-game data and plays the Appear animation.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoseScreen : BaseComponent
{
	#region Animator Fields

	[SerializeField] Animator animator;

	#endregion

	#region Agent

	[SerializeField] TextMeshProUGUI chapterTitle;
	[SerializeField] TextMeshProUGUI levelTitle;

	#endregion

	#region Methods

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void Show(EndGameParam endGameParam)
	{
		CameraManager.Instance.Blur(true);

		// A level with no chapter shows an empty chapter title.
		chapterTitle.text = endGameParam.CurrentLevelChapter != null ? endGameParam.CurrentLevelChapter.Title.Content : "";
		levelTitle.text = endGameParam.Title.Content;

		SetActive(true);

		animator.Play("Appear");
	}

	#endregion
}
