/*
 * Persistent editor UI singleton: it survives scene loads and shows its canvas group and
 * containers only when the scene mode is Edition. Hide runs as each scene load begins and Init
 * runs again once it ends, so the UI stays hidden while loading.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVAZO.LevelEditor
{
	public class LevelEditorUi : ComponentSingleton<LevelEditorUi>
	{
		[SerializeField]
		public CanvasGroup group;

		[SerializeField]
		private MainMenu mainMenu;

		[SerializeField]
		public GameObject[] containers;

		public LevelEditorManager LevelEditor { get; private set; }

		public BrushPreview BrushPreview { get; private set; }

		public MainMenu MainMenu => mainMenu;

		protected override void OnAwake()
		{
			DontDestroyOnLoad();
			Init();
			SceneLoader.OnLoadScene += Hide;
			SceneLoader.OnSceneLoaded += Init;
		}

		private void Init()
		{
			// References are looked up only while still null, so a found object is kept and a
			// missing one is searched for again after the next load.
			if (LevelEditor == null)
			{
				LevelEditor = UnityEngine.Object.FindObjectOfType<LevelEditorManager>();
			}
			if (BrushPreview == null)
			{
				BrushPreview = UnityEngine.Object.FindObjectOfType<BrushPreview>();
			}
			if (Execution.SceneMode == Execution.Mode.Edition)
			{
				Show();
			}
			else
			{
				Hide();
			}
		}

		private void Show()
		{
			SetVisible(visible: true);
		}

		private void Hide()
		{
			SetVisible(visible: false);
		}

		private void SetVisible(bool visible)
		{
			group.blocksRaycasts = visible;
			group.interactable = visible;
			// Alpha 0 with raycasts and interaction off hides the group without deactivating it;
			// only the containers are switched off.
			group.alpha = (visible ? 1 : 0);
			foreach (GameObject container in containers)
			{
				container.SetActive(visible);
			}
		}

		private void OnDestroy()
		{
			SceneLoader.OnSceneLoaded -= Init;
			SceneLoader.OnLoadScene -= Hide;
		}
	}
}
