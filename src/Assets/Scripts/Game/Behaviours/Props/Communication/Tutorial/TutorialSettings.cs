/*
 * Component holding a tutorial's editor-set content: a title, a default picture, flags for
 * breaking news and showing the HUD on close, and a list of pages, each carrying its own title,
 * text and picture plus two override flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
[SerializeInEditor("Tutorial")]
public class TutorialSettings : BaseComponent {
	public enum Image {
		None,
		Zombie,
		Human,
		Overlord,
		Explode,
		Crawler,
		Run,
		Scream,
		Tank,
		Contamination,
		Sacrifice,
		Jump,
		Spit,
	}

	[Serializable]
	public class Page {
		public LocalizableString Title = new LocalizableString();
		public LocalizableString Text = new LocalizableString();
		public bool OverrideTitle;
		public bool OverrideImage;
		public Image Image;
	}

	[SerializeInEditor]
	public LocalizableString Title = new LocalizableString();

	[SerializeInEditor("Image")]
	public Image DefaultImage;

	[SerializeInEditor]
	public bool ShowBreakingNews = true;

	[SerializeInEditor("Show HUD On Close")]
	public bool ShowHudOnClose = true;

	[SerializeInEditor]
	public List<Page> Pages = new List<Page>();

	/// <summary>
	/// False for both a null and an empty page list.
	/// </summary>
	public bool HasPages {
		get { return Pages != null && Pages.Count > 0; }
	}
}
