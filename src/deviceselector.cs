/*
 * Drives a two-carousel picker built from existing UI: category cells mirror the options of a
 * Dropdown, and item cells mirror the active children of a parent object, filtered by a text
 * field. Requests are queued through counters that FixedUpdate and Update consume, so a rebuild,
 * selection or close takes effect on a later frame rather than inside the calling method. Start
 * copies the instance references into statics so the static oncatselchange callback can reach
 * them. Cells are added with type 0 for categories and type 1 for items, and that callback
 * branches on the type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class deviceselector : MonoBehaviour {
	/// <summary>
	/// Category rebuild state: -2 means idle, -1 means a rebuild is requested, and 0 or more is the
	/// next sorted entry to add as a cell, one per FixedUpdate.
	/// </summary>
	int pleaseaddcatpos = -2;
	public CarouselController cats;
	public CarouselController devs;
	static CarouselController gcats;
	public Dropdown oldcats;
	static Dropdown goldcats;
	public InputField filter;
	List<Dropdown.OptionData> pleaseaddcats;
	List<int> catoriindex;
	public GameObject olditemlistparent;
	/// <summary>
	/// Countdown in Update calls, and fillitems runs when it reaches zero, so a value of 10 delays
	/// the refill by ten frames.
	/// </summary>
	static int pleasefillitems;
	public GameObject panel;
	/// <summary>
	/// Set by the static callback and consumed in Update, which can call the instance method
	/// oncloseselector.
	/// </summary>
	static int pleaseclose;
	public RLD.RTPrefabLibDb RTP;
	static RLD.RTPrefabLibDb GRTP;
	static string lastcat = "Basic";
	/// <summary>
	/// Countdown in FixedUpdate steps; when it reaches zero, the centered category cell is applied
	/// to the Dropdown.
	/// </summary>
	static int pleaseshowthiscat = 0;
	
	// Start is called before the first frame update
	void Start() {
		// Must run before oncatselchange or FixedUpdate, because those read only the static
		// copies.
		GRTP = RTP;
		goldcats = oldcats;
		gcats = cats;
		lastcat = "Basic";
	}
	public void fillcats() {
		pleaseaddcatpos = -1;
	}
	public void fillitems() {
		for (int i = devs.m_cellContainer.Count - 1; i >= 0; i--) {
			devs.RemoveCell(i);
		}
		for (int i = 0; i < olditemlistparent.transform.childCount; i++) {
			GameObject gg = olditemlistparent.transform.GetChild(i).gameObject;
			if (gg.activeSelf) {
				string descc= mirandamain.tolanguagespecific2(gg.GetComponentInChildren<Text>().text);
				string descc2 = descc.ToLower();
				// An empty filter keeps every active child; otherwise the match is a
				// case-insensitive substring test on the translated label, so "LED" matches "Red
				// led".
				if (filter.text.Length == 0 || descc2.IndexOf(filter.text.ToLower()) >= 0) {
					// Type 1 marks an item cell, and the child itself is passed so the selection
					// callback can read its preview button.
					devs.AddCell(i, descc, gg,i, 1);
				}
			}
		}
	}
	public void filterchange() {
		// Categories are cleared and rebuilt along with the items, so they return sorted, with the
		// last chosen one checked.
		for (int i = cats.m_cellContainer.Count - 1; i >= 0; i--) {
			cats.RemoveCell(i);
		}
		fillcats();
		fillitems();
	}
	void FixedUpdate() {
		if (!panel.activeSelf)
			return;
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll > 0) {
			onupbuttoncat();
		}
		if (scroll < 0) {
			ondownbuttoncat();
		}

		if (pleaseshowthiscat > 0) {
			if ((--pleaseshowthiscat) == 0) {
				// The range check guards against a center index left over from before the cells
				// were cleared.
				if (gcats.m_centerCellIndex >= 0 && gcats.m_centerCellIndex < gcats.m_cellContainer.Count) {
					int originalindex = gcats.m_cellContainer[gcats.m_centerCellIndex].GetComponent<CellController>()._oldindex;
					string desc = gcats.m_cellContainer[gcats.m_centerCellIndex].GetComponent<CellController>()._desc.text;
					lastcat = desc;
					// The Dropdown is changed only when its text differs from the centered cell,
					// and the item refill is then scheduled ten Update calls later.
					if (goldcats.options[goldcats.value].text != desc) {
						pleasefillitems = 10;
						goldcats.value = originalindex;
					}
				}
			}
		}

		if (pleaseaddcatpos == -1) {
			gcats.m_cellContainer.Clear();
			pleaseaddcats = new List<Dropdown.OptionData>();
			// Kept parallel to pleaseaddcats so each sorted entry retains its original Dropdown
			// index for AddCell.
			catoriindex = new List<int>();
			for (int i = 0; i < oldcats.options.Count; i++) {
				Dropdown.OptionData oo = new Dropdown.OptionData(oldcats.options[i].text);
				catoriindex.Add(i);
				pleaseaddcats.Add(oo);
			}

			// Sorts in descending, case-insensitive order: any adjacent pair in ascending order is
			// swapped and the scan restarts from the front. For example, "apple","Banana" compares
			// below zero and becomes "Banana","apple".
			bool swapped = true;
			while (swapped) {
				swapped = false;
				for (int i = 0; i < pleaseaddcats.Count - 1; i++) {
					if (string.Compare(pleaseaddcats[i].text, pleaseaddcats[i + 1].text, StringComparison.OrdinalIgnoreCase)<0) {
						int m = catoriindex[i];
						var optdt = pleaseaddcats[i];
						catoriindex[i] = catoriindex[i + 1];
						pleaseaddcats[i] = pleaseaddcats[i + 1];
						catoriindex[i + 1] = m;
						pleaseaddcats[i + 1] = optdt;
						swapped = true;
						break;
					}

				}
			}
			pleaseaddcatpos = 0;
		}
		if (pleaseaddcatpos >= 0 && pleaseaddcats != null) {
			if (pleaseaddcatpos >= pleaseaddcats.Count) {
				catoriindex = null;
				pleaseaddcats = null;
				pleaseaddcatpos = -2;
				// Once every entry is added, the lists are dropped, the state returns to idle, and
				// the cell whose text equals lastcat is selected and checked while all others are
				// unchecked.
				for (int i = 0; i < cats.m_cellContainer.Count; i++) {
					if (cats.m_cellContainer[i].GetComponent<CellController>()._desc.text == lastcat) {
						cats.m_selectIndex = i;
						cats.m_cellContainer[i].GetComponent<CellController>().setcheck();
					} else {
						cats.m_cellContainer[i].GetComponent<CellController>().uncheck();
					}
				}
				return;
			}
			cats.AddCell(pleaseaddcatpos, mirandamain.tolanguagespecific2(pleaseaddcats[pleaseaddcatpos].text), oldcats.gameObject, catoriindex[pleaseaddcatpos],0);
			++pleaseaddcatpos;
		}
	}
	// Update is called once per frame
	void Update() {
		// Gaps scale with the screen using integer arithmetic: a 1600-pixel-high screen gives
		// 30*1600/800 = 60.
		cats._cellGap = 30 * Screen.height / 800;
		devs._cellGap = 55 * Screen.width / 600;
		if (pleaseclose > 0) {
			pleaseclose = 0;
			oncloseselector();
		}
		if (pleasefillitems > 0) {
			if ((--pleasefillitems) == 0) {
				fillitems();
			}
		}
	}
	public void onpenselector() {
		panel.SetActive(true);
		fillcats();
		fillitems();
	}
	public static void oncatselchange(string catname, int index, int oldindex, int type, GameObject o) {
		// For a category pick, the countdown applies the choice after ten FixedUpdate steps and
		// the items refill on the next Update.
		if (type == 0) {
			for(int i = 0; i < gcats.m_cellContainer.Count; i++) {
				gcats.m_cellContainer[i].GetComponent<CellController>().uncheck();
			}
			pleaseshowthiscat = 10;
			lastcat = catname;
			pleasefillitems = 1;
		} else {
			// For an item pick, o is the object given to AddCell; its preview button's prefab goes
			// to the library, and the panel closes on the next Update.
			RLD.RTPrefabPreviewButton customBtn = o.GetComponent<RLD.RTPrefabPreviewButton>();
			GRTP.OnPrefabPreviewButtonClicked(customBtn.Prefab);
			pleaseclose = 1;
		}
		
	}
	public void oncloseselector() {
		// Resetting this to 0 with pleaseaddcats still set resumes adding any leftover cells on the
		// next open; the list is null once a rebuild has finished.
		pleaseaddcatpos = 0;
		panel.SetActive(false);
		for (int i = cats.m_cellContainer.Count - 1; i >= 0; i--) {
			cats.RemoveCell(i);
		}
		for (int i = devs.m_cellContainer.Count - 1; i >= 0; i--) {
			devs.RemoveCell(i);
		}
	}
	public void ondownbuttoncat() {
		// While the cells are cleared and not yet re-added there is no cell to move to; a stale
		// index, for example one from before the cells were cleared, is clamped.
		if (cats.m_cellContainer.Count == 0)
			return;
		if (cats.m_selectIndex >= cats.m_cellContainer.Count) {
			cats.m_selectIndex = 0;
		}
		cats.m_cellContainer[cats.m_selectIndex].GetComponent<CellController>().uncheck();
		// Wraps around: from index 0 the selection moves to the last cell, for example index 4
		// with five cells.
		if (cats.m_selectIndex > 0) {
			cats.m_selectIndex--;
		} else {
			cats.m_selectIndex = cats.m_cellContainer.Count - 1;
		}
		cats.m_cellContainer[cats.m_selectIndex].GetComponent<CellController>().setcheck();
		pleaseshowthiscat = 10;

	}
	public void onupbuttoncat() {
		if (cats.m_cellContainer.Count == 0)
			return;
		if (cats.m_selectIndex >= cats.m_cellContainer.Count) {
			cats.m_selectIndex = 0;
		}
		cats.m_cellContainer[cats.m_selectIndex].GetComponent<CellController>().uncheck();
		if (cats.m_selectIndex < cats.m_cellContainer.Count - 1) {
			cats.m_selectIndex++;
		} else {
			cats.m_selectIndex = 0;
		}
		cats.m_cellContainer[cats.m_selectIndex].GetComponent<CellController>().setcheck();
		pleaseshowthiscat = 10;
	}
	public void opentalsarostore() {
		Application.OpenURL("https://shop.example");
	}
}
