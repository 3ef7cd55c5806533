/*
 * Shows a tutorial with paged text and images over a stopped game, under a horizontally scrolling
 * strip of randomly chosen localized headlines. Show stores the settings, builds the strip and
 * opens the first page. It also stops time, hides the HUD, blurs the camera, turns off zooming and
 * registers Hide with the escape handler. Hide, guarded by the visible flag, restores selection,
 * blur, time, zoom and the HUD when ShowHudOnClose asks for it, then runs OnHide. Each headline is
 * a pooled text object followed by a ScrollRecycler, and a filler pads the strip to the viewport
 * width.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TutorialScreen : BaseComponent {
	[SerializeField]
	private int newsCount = 5;

	[SerializeField, Range(0f, 100f)]
	private float newsScrollSpeed = 10f;

	[SerializeField, FormerlySerializedAs("BreakingNews")]
	static private List<string> breakingNews;

	[SerializeField]
	private TutorialImageSpriteDictionary images;

	[SerializeField]
	private SoundEventPlayer tvMusic;

	[SerializeField]
	private SoundPlayer clicTv;

	#region Components
	[SerializeField]
	private Canvas canvas;

	[SerializeField]
	private Animator mainAnimator;

	[SerializeField]
	private Animator girlAnimator;

	[SerializeField]
	private Animator eyesAnimator;

	[SerializeField]
	private Animator mouthAnimator;

	[SerializeField]
	private Animator bodyAnimator;

	[SerializeField]
	private TextMeshProUGUI contentText;

	[SerializeField]
	private TextMeshProUGUI titleText;

	[SerializeField]
	private TextMeshProUGUI pageText;

	[SerializeField]
	private Image image;

	[SerializeField]
	private RectTransform scrollDetector;

	[SerializeField]
	private RectTransform scrollContainer;

	[SerializeField]
	private RectTransform newsContainer;

	[SerializeField]
	private RectTransform newsPrefab;

	[SerializeField]
	private RectTransform scrollRecyclerPrefab;

	[SerializeField]
	private RectTransform fillerPrefab;
	#endregion Components

	public System.Action OnShow;

	public System.Action OnHide;

	/// <summary>
	/// Maps each headline term to its text object; used to reject repeated picks and to retranslate
	/// on a language change.
	/// </summary>
	private readonly Dictionary<string, TextMeshProUGUI> currentNews = new Dictionary<string, TextMeshProUGUI>();

	private TutorialSettings tutorialSettings;

	private TutorialSettings.Page currentPage;

	private int currentPageIndex;

	private bool showHudOnExit;

	private bool visible;

	private float startTimeScale;

	private bool allowZoom;

	protected override void OnCreate() {
		breakingNews = ComponentSingleton<LanguageManager>.Instance.GetTermsByCategory("Headlines");

		LoadingScreen.OnFadeStart += this.Hide;
	}

	/// <summary>
	/// While the game is paused the whole screen object is hidden and its music stopped; both come
	/// back on unpause.
	/// </summary>
	private void OnPause(bool paused) {
		this.gameObject.SetActive(!paused);
		if (paused) {
			tvMusic.Stop();
		}
		else {
			tvMusic.Play();
		}
	}

	private void Update() {
		// Moves the strip left by speed times real frame time, for example 10 × 0.02 s = 0.2
		// units, so it keeps scrolling while Show has game time stopped.
		newsContainer.MoveLocalX(-1f * newsScrollSpeed * RealTime.DeltaTime);
	}

	public void Show(TutorialSettings settings) {
		visible = true;

		tutorialSettings = settings;
		GameManager.OnChangePause += OnPause;

		SetImage(images[settings.DefaultImage]);

		titleText.text = tutorialSettings.Title.Content;
		showHudOnExit = tutorialSettings.ShowHudOnClose;

		SetNews();
		if (tutorialSettings.HasPages) {
			currentPage = tutorialSettings.Pages[0];
			currentPageIndex = 0;
		}
		else {
			// Without pages an empty Page is used, so UpdateContent always has a page to read.
			currentPage = new TutorialSettings.Page();
		}

		UpdateContent();
		ComponentSingleton<TimeManager>.Instance.StopTime(true, true);
		ComponentSingleton<GameHud>.Instance.DialoguesCanvas.enabled = false;
		ComponentSingleton<GameHud>.Instance.HideHud();
		ComponentSingleton<CameraManager>.Instance.VhsEffect.enabled = false;
		ComponentSingleton<CameraManager>.Instance.Blur(true);
		ComponentSingleton<GameSoundManager>.Instance.StopAmbientEvents();
		StartAnimation();

		LanguageManager.OnLanguageChanged += OnLanguageChanged;

		ComponentSingleton<EscapeManager>.Instance.RegisterEscape(this.Hide);

		// The zoom permission is saved before it is turned off so that Hide can put it back.
		allowZoom = ComponentSingleton<CameraManager>.Instance.Zoom.AllowZooming;

		ComponentSingleton<CameraManager>.Instance.Zoom.AllowZooming = false;
	}

	public void Hide() {
		ComponentSingleton<CameraManager>.Instance.Zoom.AllowZooming = allowZoom;
		// visible makes Hide act once per Show, since the escape handler, the fade event and
		// GoToNextPage can all call it.
		if (visible) {
			visible = false;

			GameManager.OnChangePause -= OnPause;
			CharacterSelectionManager.AllowSelection = true;
			ComponentSingleton<CameraManager>.Instance.Blur(false);
			GameConf.Paused = false;

			if (showHudOnExit) {
				ComponentSingleton<GameHud>.Instance.DialoguesCanvas.enabled = true;
				ComponentSingleton<GameHud>.Instance.ShowHud();
			}
			ComponentSingleton<TimeManager>.Instance.ResumeTime(true);

			mainAnimator.Play("Hide Screen");
			tvMusic.Stop();
			SoundManager.PlayOneShot("event:/Menu/Env_TV_OFF", ComponentSingleton<CameraManager>.Instance.MainCamera.transform.position);
			ComponentSingleton<EscapeManager>.Instance.UnregisterCurrent();

			if (OnHide != null) {
				OnHide();
			}
		}
	}

	public void Close() {
		ComponentSingleton<GamePoolManager>.Instance.Despawn(this.transform);
	}

	private void OnLanguageChanged() {
		titleText.text = tutorialSettings.Title.Content;
		UpdateContent();
		foreach (var item in currentNews) {
			item.Value.text = ComponentSingleton<LanguageManager>.Instance.GetText(item.Key);
		}
	}

	private void StartAnimation() {
		tvMusic.Play();
		mainAnimator.Play("Show Screen");

		if (OnShow != null) {
			OnShow();
		}
	}

	/// <summary>
	/// Example: 12 headlines and a newsCount of 5 give a maxCount of 5, and random picks continue
	/// until five distinct headlines are added. Repeats are rejected by AddNews and count only
	/// toward the 10000-attempt guard. Headlines are skipped only when ShowBreakingNews is false
	/// and at least one exists.
	/// </summary>
	private void SetNews() {
		try {
			currentNews.Clear();
			int maxCount = breakingNews.Count;

			if (!tutorialSettings.ShowBreakingNews && maxCount > 0) {
				return;
			}

			HashSet<int> indexes = new HashSet<int>();
			maxCount = maxCount > newsCount ? newsCount : maxCount;

			int ensureNotInfinite = 0;
			while (indexes.Count < maxCount) {
				if (AddNews(breakingNews.GetRandom(out int index))) {
					indexes.Add(index);
				}

				ensureNotInfinite += 1;
				if (ensureNotInfinite > 10000) {
					Debug.LogWarning("Infinite loop while creating ");
					break;
				}
			}
			// The filler is added 0.2 s later and measures the widths of the children already in
			// the container at that point.
			Timer.DelayedCall(.2f, AddFiller);
		}
		catch (System.Exception e) {
			Debug.LogError("Set News Error Message " + e.Message);
			Debug.LogError("Set News Error Source " + e.Source);
		}
	}

	private bool AddNews(string breakingNewsKey) {
		if (!currentNews.ContainsKey(breakingNewsKey)) {
			var rect = ComponentSingleton<GamePoolManager>.Instance.Spawn(newsPrefab);
			rect.SetParent(newsContainer);
			rect.localScale = Vector3.one;

			var text = rect.GetComponent<TextMeshProUGUI>();
			text.text = ComponentSingleton<LanguageManager>.Instance.GetText("Headlines/" + breakingNewsKey);
			AddScrollRecycler(rect);

			currentNews.Add(breakingNewsKey, text);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each entry gets its own recycler as the next sibling, which moves the entry and then itself
	/// to the end of the strip once it reaches the detector.
	/// </summary>
	private void AddScrollRecycler(RectTransform target) {
		var rect = ComponentSingleton<GamePoolManager>.Instance.Spawn(scrollRecyclerPrefab);
		rect.SetParent(newsContainer);
		rect.localScale = Vector3.one;

		var recycler = rect.GetComponent<ScrollRecycler>();
		recycler.Target = target;
		recycler.Detector = scrollDetector;
		recycler.Container = newsContainer;
	}

	/// <summary>
	/// Every child counts, recyclers included. Example: children 300 and 400 wide in a 1000-wide
	/// viewport give the filler a preferred width of 1000; at a total of 1000 or more it gets 0.
	/// </summary>
	private void AddFiller() {
		var rect = ComponentSingleton<GamePoolManager>.Instance.Spawn(fillerPrefab);
		var layout = rect.GetComponent<LayoutElement>();

		var newsWidth = 0F;
		foreach (RectTransform newsRect in newsContainer.transform) {
			newsWidth += newsRect.rect.width;
		}
		var scrollerWidth = scrollContainer.rect.width;
		layout.preferredWidth = newsWidth < scrollerWidth ? scrollerWidth : 0;

		rect.SetParent(newsContainer);
		rect.localScale = Vector3.one;

		AddScrollRecycler(rect);
	}

	/// <summary>
	/// A page title overrides the tutorial title when set. The counter reads "2/5" at index 1 of 5
	/// pages and is empty when there are no pages.
	/// </summary>
	public void UpdateContent() {
		contentText.text = currentPage.Text.Content;
		titleText.text = currentPage.OverrideTitle ? currentPage.Title.Content : tutorialSettings.Title.Content;
		pageText.text = tutorialSettings.HasPages ? (currentPageIndex + 1) + "/" + tutorialSettings.Pages.Count : "";

		SetImage(currentPage.OverrideImage ? images[currentPage.Image] : images[tutorialSettings.DefaultImage]);
	}

	/// <summary>
	/// A missing sprite hides the Image component.
	/// </summary>
	private void SetImage(Sprite sprite) {
		image.sprite = sprite;
		image.enabled = sprite != null;
	}

	/// <summary>
	/// Without pages, or when ClampIndex returns the current index, the call closes the tutorial
	/// instead of turning the page.
	/// </summary>
	public void GoToNextPage() {
		if (!tutorialSettings.HasPages) {
			Hide();
			return;
		}

		int newPageIndex = tutorialSettings.Pages.ClampIndex(currentPageIndex + 1);
		if (newPageIndex != currentPageIndex) {
			clicTv.Play();
			currentPageIndex = newPageIndex;
			currentPage = tutorialSettings.Pages[currentPageIndex];
			UpdateContent();
		}
		else {
			Hide();
		}
	}

	/// <summary>
	/// An unchanged index leaves the page as it is and plays no click sound.
	/// </summary>
	public void GoToPreviousPage() {
		if (!tutorialSettings.HasPages) {
			return;
		}

		int newPageIndex = tutorialSettings.Pages.ClampIndex(currentPageIndex - 1);
		if (newPageIndex != currentPageIndex) {
			currentPageIndex = newPageIndex;
			currentPage = tutorialSettings.Pages[currentPageIndex];
			UpdateContent();
		}
	}

	/// <summary>
	/// Each of these Play methods writes a random value in [0, 1] to one animator parameter.
	/// </summary>
	public void PlayGirlAnimation() {
		girlAnimator.SetFloat("Random Move", Random.Range(0, 1f));
	}

	public void PlayBodyAnimation() {
		bodyAnimator.SetFloat("Random Body", Random.Range(0, 1f));
	}

	public void PlayEyesAnimation() {
		eyesAnimator.SetFloat("Random Eyes", Random.Range(0, 1f));
	}

	public void PlayMouthAnimation() {
		mouthAnimator.SetFloat("Random Mouth", Random.Range(0, 1f));
	}

	/// <summary>
	/// Resets the main animator and drops the language subscription made in Show.
	/// </summary>
	private void OnDespawned() {
		mainAnimator.Play("Empty");
		LanguageManager.OnLanguageChanged -= OnLanguageChanged;
	}

	public void OnDestroy() {
		LoadingScreen.OnFadeStart -= this.Hide;
	}
}

/// <summary>
/// Sets the enum comparer again after deserialization; TutorialImageComparer compares Image values
/// directly and hashes them by their integer value.
/// </summary>
[System.Serializable]
public class TutorialImageSpriteDictionary : UnityDictionary<TutorialSettings.Image, Sprite> {
	protected override void OnDeserialize() {
		this.SetComparer(TutorialImageComparer.Instance);
	}
}

public class TutorialImageComparer : IEqualityComparer<TutorialSettings.Image> {
	private static TutorialImageComparer instance;
	public static TutorialImageComparer Instance {
		get {
			return instance ?? ( instance = new TutorialImageComparer());
		}
	}

	public bool Equals(TutorialSettings.Image x, TutorialSettings.Image y) {
		return x == y;
	}

	public int GetHashCode(TutorialSettings.Image type) {
		return (int) type;
	}
}
