/*
 * Editor panel for a list of tutorial pages: a dropdown picks the page, and its title, text,
 * override toggles and image are shown and written straight into the bound Page objects. Awake
 * wires the UI listeners once, Bind then supplies the list, and selecting a page rebinds the
 * sub-menus to that page's fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static TutorialSettings;

namespace SOLVAZO.LevelEditor
{
	public class TutorialPageMenu : UIBehaviour
	{
		[SerializeField]
		private Dropdown pagesDropdown;

		[SerializeField]
		private Toggle overrideTitleToggle;

		[SerializeField]
		private Toggle overrideImageToggle;

		[SerializeField]
		private LocalizableStringMenu titleMenu;

		[SerializeField]
		private LocalizableStringMenu textMenu;

		[SerializeField]
		private Dropdown imageDropdown;

		[SerializeField]
		private GameObject imageContainer;

		[SerializeField]
		private Button addButton;

		[SerializeField]
		private Button removeButton;

		private List<Page> pages;
		private Page currentPage;

		public void Bind(ref List<Page> pages)
		{
			this.pages = pages;
			pagesDropdown.options.Clear();
			// Labels start at "Page 1", so option i shows as page i + 1.
			for(int i = 1; i <= pages.Count; ++i)
			{
				pagesDropdown.options.Add(new Dropdown.OptionData("Page " + i));
			}
			RefreshPagesMenu();
			SelectPage(0);
		}

		protected override void Awake()
		{
			overrideTitleToggle.onValueChanged.AddListener(SetOverrideTitle);
			overrideImageToggle.onValueChanged.AddListener(SetOverrideImage);
			pagesDropdown.onValueChanged.AddListener(SelectPage);
			imageDropdown.onValueChanged.AddListener(SetImage);
			imageDropdown.options.Clear();
			// Options follow the enum's name order, and SetImage casts the option index back to
			// the enum, so the two line up while the enum values run 0, 1, 2 in that order.
			foreach(string currentEnumName in Enum.GetNames(typeof(TutorialSettings.Image)))
			{
				imageDropdown.options.Add(new Dropdown.OptionData(currentEnumName));
			}
			addButton.onClick.AddListener(AddPage);
			removeButton.onClick.AddListener(RemovePage);
		}

		private void AddPage()
		{
			pages.Add(new Page());
			// With two options the new one is labelled "Page 3".
			pagesDropdown.options.Add(new Dropdown.OptionData("Page " + (pagesDropdown.options.Count + 1)));
			pagesDropdown.value = pagesDropdown.options.Count;
		}

		private void RemovePage()
		{
			if(pages.Count == 0)
			{
				return;
			}
			// Assumes the dropdown's value still indexes the option for currentPage.
			pages.Remove(currentPage);
			pagesDropdown.options.RemoveAt(pagesDropdown.value);
			currentPage = (pages.Count > 0) ? pages[0] : null;
			// Relabelling keeps numbers consecutive: removing page 2 of 3 leaves "Page 1" and
			// "Page 2".
			for(int i = 0; i < pagesDropdown.options.Count; ++i)
			{
				pagesDropdown.options[i].text = "Page " + (i + 1);
			}
			RefreshPagesMenu();
		}

		private void SelectPage(int pageIndex)
		{
			if(!pages.IsIndexValid(pageIndex))
			{
				return;
			}
			currentPage = pages[pageIndex];
			// The title is created before binding by ref so edits in titleMenu land in this page's
			// field.
			if(currentPage.Title == null)
			{
				currentPage.Title = new LocalizableString();
			}
			titleMenu.Bind(ref currentPage.Title);
			textMenu.Bind(ref currentPage.Text);
			// Assigning these can fire the listeners set in Awake, which show or hide the title
			// menu and image container for this page.
			overrideTitleToggle.isOn = currentPage.OverrideTitle;
			overrideImageToggle.isOn = currentPage.OverrideImage;
			imageDropdown.value = (int)currentPage.Image;
		}
		private void SetImage(int value)
		{
			if(currentPage == null)
			{
				return;
			}
			currentPage.Image = (TutorialSettings.Image)value;
		}

		private void SetOverrideTitle(bool over)
		{
			if(currentPage == null)
			{
				return;
			}
			currentPage.OverrideTitle = over;
			titleMenu.gameObject.SetActive(over);
		}

		private void SetOverrideImage(bool over)
		{
			if(currentPage == null)
			{
				return;
			}
			currentPage.OverrideImage = over;
			imageContainer.SetActive(over);
		}

		private void RefreshPagesMenu()
		{
			if(pagesDropdown.options.Count > 0)
			{
				// The dropdown ends on index 0; since onValueChanged calls SelectPage, a change of
				// value there selects the first page.
				pagesDropdown.value = -1;
				pagesDropdown.value = 0;
			}
		}

	}
}
