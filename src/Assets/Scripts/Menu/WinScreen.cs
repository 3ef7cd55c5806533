/*
 * Shows the victory panel with level stats and the challenge result, and drives its blood effects.
 * OnCreate pre-instantiates one hidden random spot in each spot container. PlayBloodSpots reveals
 * the spots after random delays, starts repeating drop spawns and adds trickles. Show stores the
 * challenge outcome, and ShakeScreen reads it to pick a sound, so Show must run before
 * ShakeScreen.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WinScreen : BaseComponent
{
	#region Fields

	#region Blood Fields

	[SerializeField] UiShaker shaker;

	[SerializeField] RectTransform[] bloodSpots;

	/// <summary>
	/// Filled once in OnCreate with one hidden spot per container, in container order;
	/// PlayBloodSpot indexes into it.
	/// </summary>
	List<RectTransform> bloodSpotsList;

	[SerializeField] BloodTrickleContainer[] bloodTricklesContainers;
	[SerializeField] RectTransform[] bloodTrickles;

	[SerializeField] RectTransform[] bloodDrops;

	[SerializeField] RectTransform[] bloodSpotContainers;
	[SerializeField] RectTransform bloodDropsContainer;

	[SerializeField] Range dropsVerticalRange;
	[SerializeField] Range dropsHorizontalRange;
	[SerializeField] Range dropsTimingRange;
	[SerializeField] Range spotsTimingRange;

	#endregion

	#region Animator Fields

	[SerializeField] Animator animator;

	[SerializeField]
	[TermsPopup]
	string challengeComplete;

	[SerializeField] FMODAsset challengeCompleteSound;

	[SerializeField]
	[TermsPopup]
	string challengeFailed;

	[SerializeField] FMODAsset challengeFailedSound;

	#endregion

	#region Agent

	[SerializeField] TextMeshProUGUI chapterTitle;
	[SerializeField] TextMeshProUGUI levelTitle;
	[SerializeField] TextMeshProUGUI humanTitle;
	[SerializeField] TextMeshProUGUI humanCount;
	[SerializeField] TextMeshProUGUI zombieTitle;
	[SerializeField] TextMeshProUGUI zombieCount;
	[SerializeField] TextMeshProUGUI timeTitle;
	[SerializeField] TextMeshProUGUI timeCount;
	[SerializeField] TextMeshProUGUI challengeTitle;
	[SerializeField] TextMeshProUGUI challenge;

	[SerializeField] Button nextLevelButton;
	[SerializeField] RectTransform brainSlot;
	[SerializeField] RectTransform brainPrefab;

	/// <summary>
	/// Set by Show and read by ShakeScreen to choose between the complete and failed sounds.
	/// </summary>
	bool challengeDone;

	#endregion

	#endregion

	#region Properties

	public Button NextLevelButton
	{
		get { return nextLevelButton; }
	}

	#endregion

	#region Methods

	protected override void OnCreate()
	{
		GenerateBloodSpot();
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void Show(EndGameParam endGameParam)
	{
		SetActive(true);
		TimeManager.Instance.TimeScale = 1;
		
		// The blur is applied only when a CameraManager instance exists.
		if (CameraManager.HasInstance())
		{
			CameraManager.Instance.Blur(true);
		}

		SoundManager.PlayOneShot("event:/Menu/Menu_LevelResult");

		// Placeholder texts stand in when the chapter, title or challenge is missing.
		chapterTitle.text =
			endGameParam.CurrentLevelChapter != null ? endGameParam.CurrentLevelChapter.Title.Content : "Chapter Title";
		levelTitle.text = endGameParam.Title != null ? endGameParam.Title.Content : "Level Title";

		humanCount.text = endGameParam.HumanKilled;
		zombieCount.text = endGameParam.RemainingZombie;
		timeCount.text = endGameParam.Time;

		challengeTitle.text = endGameParam.Challenge != null ? endGameParam.Challenge.Content : "Challenge Title";

		challengeDone = endGameParam.ChallengeComplete;

		if (endGameParam.ChallengeComplete)
		{
			// The brain is shown only for a completed challenge, and only if a brain prefab is
			// assigned.
			GenerateBrain();
		}

		// Both fields are localization term keys, chosen by the challenge outcome and resolved
		// through LanguageManager.
		challenge.text = LanguageManager.Instance.GetText(endGameParam.ChallengeComplete ? challengeComplete : challengeFailed);
		animator.Play("Appear");
	}

	void GenerateBloodSpot()
	{
		bloodSpotsList = new List<RectTransform>();
		// Euler of a zero vector is the identity rotation.
		var quaternion = Quaternion.Euler(Vector3.zero);

		for (int i = 0; i < bloodSpotContainers.Length; i++)
		{
			var bloodSpot =
				Instantiate(
					bloodSpots[Random.Range(0, bloodSpots.Length - 1)],
					bloodSpotContainers[i].position, Quaternion.identity
				);
			
			bloodSpot.gameObject.SetActive(false);
			
			bloodSpotsList.Add(bloodSpot);
			
			// SetParent keeps the world position here, so the next three lines snap the spot onto
			// its container with no offset, rotation or scaling.
			bloodSpot.SetParent(bloodSpotContainers[i]);
			bloodSpot.anchoredPosition = Vector2.zero;
			bloodSpot.localRotation = quaternion;
			bloodSpot.localScale = Vector3.one;
		}
	}

	public void PlayBloodSpots()
	{
		for (int i = 0; i < bloodSpotsList.Count; i++)
		{
			// Copies i so each delayed lambda captures its own index; every closure in a for loop
			// shares the one loop variable.
			int index = i;
			Timer.DelayedCall(spotsTimingRange.GetRandom(), () => PlayBloodSpot(index), true);
		}

		// Invoked by method name, so renaming GenerateDrop breaks this silently. The interval is
		// drawn once, so drops start at once and then spawn at one fixed random rate.
		InvokeRepeating("GenerateDrop", 0, dropsTimingRange.GetRandom());
		GenerateTrickle();
	}

	void PlayBloodSpot(int index)
	{
		bloodSpotsList[index].gameObject.SetActive(true);
	}

	public void ShakeScreen()
	{
		shaker.Shake();
		SoundManager.PlayOneShot(challengeDone ? challengeCompleteSound : challengeFailedSound);
	}

	void GenerateTrickle()
	{
		// Gathers the containers from children, replacing the serialized array.
		bloodTricklesContainers = transform.GetComponentsInChildren<BloodTrickleContainer>();

		// Three random container indices are drawn; repeats are possible, so one to three
		// containers get a trickle, each at most one.
		int[] trickleGroup = new int[3];

		for (int j = 0; j < trickleGroup.Length; j++)
		{
			trickleGroup[j] = Random.Range(0, bloodTricklesContainers.Length - 1);
		}

		for (int i = 0; i < bloodTricklesContainers.Length; i++)
		{
			if (i == trickleGroup[0] || i == trickleGroup[1] || i == trickleGroup[2])
			{
				// The trickle prefab is picked at random for each chosen container.
				var trickle = Instantiate(bloodTrickles[Random.Range(0, bloodTrickles.Length - 1)]);

				trickle.SetParent(bloodTricklesContainers[i].transform);
				trickle.anchoredPosition = Vector3.zero;
				trickle.localScale = Vector3.one;
			}
		}
	}

	void GenerateDrop()
	{
		var bloodDrop = Instantiate(bloodDrops[Random.Range(0, bloodDrops.Length - 1)]);

		bloodDrop.SetParent(bloodDropsContainer);

		bloodDrop.localScale = Vector3.one;

		// Each drop lands at a random point within the horizontal and vertical ranges inside the
		// drops container.
		bloodDrop.anchoredPosition = new Vector2(dropsHorizontalRange.GetRandom(), dropsVerticalRange.GetRandom());
	}

	void GenerateBrain()
	{
		// With no brain prefab assigned, a completed challenge shows no brain.
		if (brainPrefab != null)
		{
			var brain = Instantiate(brainPrefab);

			brain.SetParent(brainSlot);
			brain.localPosition = Vector3.zero;
			brain.localScale = Vector3.one;
		}
	}

	#endregion
}
