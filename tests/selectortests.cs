/*
 * Tests deviceselector, which shows the Dropdown-and-item-list picker as two CarouselController
 * lists: categories in cats and devices in devs. The constructor builds six items in three
 * categories, each with a Text label and an RTPrefabPreviewButton pointing at a prefab under an
 * inactive parent. The Dropdown's listener shows the chosen category's items and counts its calls
 * in pushed. Tests open the selector and step frames so the carousels fill and settle, then act
 * through cell clicks, the filter, the buttons and the scroll axis.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The device picker on a scene laid out as the device library's UI lays it out: a category
/// Dropdown whose change shows that category's items, and the item list.
/// </summary>
public class selectortests : world {
	readonly deviceselector sel;
	readonly Dropdown dropdown;
	readonly CarouselController cats, devs;
	/// <summary>
	/// Counts Dropdown changes, to show when and how often the selector pushes a category.
	/// </summary>
	int pushed;

	public selectortests() {
		GameObject ui = new GameObject("UI");
		dropdown = ui.AddComponent<Dropdown>();
		foreach (string c in new[] { "Basic", "robots", "Sensors" })
			dropdown.options.Add(new Dropdown.OptionData(c));
		GameObject items = new GameObject("Items"), prefabs = new GameObject("Prefabs");
		items.transform.SetParent(ui.transform);
		prefabs.transform.SetParent(ui.transform);
		// Prefabs sit under an inactive parent, so only a clone placed at the scene root shows.
		prefabs.SetActive(false);
		Dictionary<GameObject, string> category = new Dictionary<GameObject, string>();
		foreach (string[] d in new[] { new[] { "Cube", "Basic" }, new[] { "LED strip", "Basic" }, new[] { "Sphere", "Basic" },
			new[] { "mBot", "robots" }, new[] { "Ultrasonic", "Sensors" }, new[] { "Led sensor", "Sensors" } }) {
			GameObject item = new GameObject(d[0]);
			item.transform.SetParent(items.transform);
			item.AddComponent<Text>().text = d[0];
			GameObject prefab = new GameObject(d[0] + " prefab");
			prefab.transform.SetParent(prefabs.transform);
			item.AddComponent<RLD.RTPrefabPreviewButton>().Prefab = prefab;
			// Only Basic items start active, matching the Dropdown's value 0, its first option.
			item.SetActive(d[1] == "Basic");
			category[item] = d[1];
		}
		// On each change, only the items whose category is the chosen option's text stay active.
		dropdown.onValueChanged.AddListener(v => {
			pushed++;
			foreach (KeyValuePair<GameObject, string> i in category)
				i.Key.SetActive(i.Value == dropdown.options[v].text);
		});

		sel = ui.AddComponent<deviceselector>();
		sel.oldcats = dropdown;
		sel.olditemlistparent = items;
		sel.panel = new GameObject("Panel");
		sel.panel.transform.SetParent(ui.transform);
		sel.panel.SetActive(false);
		sel.filter = ui.AddComponent<InputField>();
		sel.cats = cats = new GameObject("Categories").AddComponent<CarouselController>();
		sel.devs = devs = new GameObject("Devices").AddComponent<CarouselController>();
		cats.transform.SetParent(ui.transform);
		devs.transform.SetParent(ui.transform);
		sel.RTP = ui.AddComponent<RLD.RTPrefabLibDb>();
		frames(1);
	}

	/// <summary>
	/// Reads each cell's description text in carousel order.
	/// </summary>
	static string[] labels(CarouselController c) => c.m_cellContainer.Select(g => g.GetComponent<CellController>()._desc.text).ToArray();
	/// <summary>
	/// First throws if no cell has the label.
	/// </summary>
	static CellController cell(CarouselController c, string label) => c.m_cellContainer.Select(g => g.GetComponent<CellController>()).First(x => x._desc.text == label);

	[Fact]
	public void opening_adds_the_sorted_categories_one_a_tick_then_checks_the_last_chosen() {
		sel.onpenselector();
		Assert.True(sel.panel.activeSelf);
		// Devices are listed at once from the active items, while categories arrive one per frame.
		Assert.Equal(new[] { "Cube", "LED strip", "Sphere" }, labels(devs));
		frames(1);
		Assert.Single(cats.m_cellContainer);
		frames(2);
		// Descending, in any case; each cell keeps its Dropdown index.
		Assert.Equal(new[] { "Sensors", "robots", "Basic" }, labels(cats));
		Assert.Equal(new[] { 2, 1, 0 }, cats.m_cellContainer.Select(g => g.GetComponent<CellController>()._oldindex));
		Assert.False(cell(cats, "Basic").ischecked);
		frames(1);
		Assert.Equal(new[] { false, false, true }, cats.m_cellContainer.Select(g => g.GetComponent<CellController>().ischecked));
		// Basic, the Dropdown's value 0, is now the third cell and is checked and centred, so the
		// first cell sits two gaps to the left.
		Assert.Equal(2, cats.m_centerCellIndex);
		Assert.Equal(-2 * cats._cellGap, cats.m_cellContainer[0].transform.localPosition.x);
	}

	[Fact]
	public void the_filter_keeps_the_items_that_hold_its_text_in_any_case() {
		sel.onpenselector();
		frames(4);
		// led matches LED strip but not Led sensor, since only Basic items are active; filtering
		// also empties the category carousel.
		sel.filter.text = "led";
		sel.filterchange();
		Assert.Equal(new[] { "LED strip" }, labels(devs));
		Assert.Empty(cats.m_cellContainer);
		sel.filter.text = "";
		sel.filterchange();
		// Clearing the filter restores the three devices at once, and the categories return over
		// the following frames.
		frames(4);
		Assert.Equal(3, labels(devs).Length);
		Assert.Equal(3, cats.m_cellContainer.Count);
	}

	[Fact]
	public void a_chosen_category_reaches_the_dropdown_after_ten_ticks_and_its_items_ten_frames_later() {
		sel.onpenselector();
		frames(4);
		// Sensors is cell 0; the click selects it but checks no cell. The Dropdown is set on the
		// tenth frame, and the device list follows within nine more.
		cell(cats, "Sensors").onclick();
		Assert.Equal(0, cats.m_selectIndex);
		Assert.All(cats.m_cellContainer, g => Assert.False(g.GetComponent<CellController>().ischecked));
		frames(9);
		Assert.Equal(0, pushed);
		frames(1);
		Assert.Equal(2, dropdown.value);
		Assert.Equal(new[] { "Cube", "LED strip", "Sphere" }, labels(devs));
		frames(9);
		Assert.Equal(new[] { "Ultrasonic", "Led sensor" }, labels(devs));

		// A category already shown is not pushed again.
		cell(cats, "Sensors").onclick();
		// Twelve frames later the count is still 1.
		frames(12);
		Assert.Equal(1, pushed);

		// The buttons and the wheel move round the carousel, wrapping at both ends.
		sel.ondownbuttoncat();
		Assert.Equal(2, cats.m_selectIndex);
		Assert.True(cats.m_cellContainer[2].GetComponent<CellController>().ischecked);
		sel.onupbuttoncat();
		Assert.Equal(0, cats.m_selectIndex);
		// A negative scroll held for one frame moves the selection from 0 to 2, and after the
		// delay Basic is pushed to the Dropdown.
		Input.SetAxis("Mouse ScrollWheel", -1);
		frames(1);
		Input.SetAxis("Mouse ScrollWheel", 0);
		frames(20);
		Assert.Equal(2, cats.m_selectIndex);
		Assert.Equal(0, dropdown.value);
		Assert.Equal(new[] { "Cube", "LED strip", "Sphere" }, labels(devs));

		// A category the wheel chose is the one a rebuild centres and checks.
		Input.SetAxis("Mouse ScrollWheel", -1);
		frames(1);
		Input.SetAxis("Mouse ScrollWheel", 0);
		frames(20);
		// The second scroll moves to robots, cell 1, and reopening rebuilds around it.
		sel.oncloseselector();
		sel.onpenselector();
		frames(4);
		Assert.Equal(new[] { "mBot" }, labels(devs));
		Assert.True(cell(cats, "robots").ischecked);
		Assert.Equal(1, cats.m_centerCellIndex);
	}

	[Fact]
	public void a_device_click_places_its_prefab_and_closes_the_selector() {
		sel.onpenselector();
		frames(4);
		cell(devs, "Sphere").onclick();
		// The clone is placed at the scene root at once; the panel closes and both carousels empty
		// one frame later.
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Sphere prefab(Clone)" && t.parent == null);
		Assert.True(sel.panel.activeSelf);
		frames(1);
		Assert.False(sel.panel.activeSelf);
		Assert.Empty(cats.m_cellContainer);
		Assert.Empty(devs.m_cellContainer);
	}

	[Fact]
	public void the_cell_gaps_follow_the_screen_and_the_store_opens_its_address() {
		// A 1200 by 1080 screen gives gaps of 40 and 110; finally puts back 800 by 600 even when
		// an assert fails.
		Screen.SetResolution(1200, 1080, false);
		try {
			sel.onpenselector();
			frames(2);
			Assert.Equal((40f, 110f), (cats._cellGap, devs._cellGap));
			Assert.Equal(110, devs.m_cellContainer[1].transform.localPosition.x);
		} finally {
			Screen.SetResolution(800, 600, false);
		}
		Assert.Contains("https://shop.example", printed(sel.opentalsarostore));
	}

	[Fact]
	public void the_focus_marker_pulses_between_0_08_and_0_12() {
		Transform marker = new GameObject("Focus").AddComponent<focustarget>().transform;
		List<float> scales = new List<float>();
		for (int i = 0; i < 60; i++) {
			Engine.Frame();
			scales.Add(marker.localScale.x);
		}
		// The first frame reads 0.102, one step of 0.002 above 0.1.
		Assert.Equal(0.102f, scales[0], 4);
		// It turns once past a bound, which float steps may reach one step late.
		Assert.InRange(scales.Max(), 0.1199f, 0.1221f);
		Assert.InRange(scales.Min(), 0.0779f, 0.0801f);
		Assert.All(scales.Zip(scales.Skip(1)), p => Assert.Equal(0.002f, System.Math.Abs(p.First - p.Second), 4));
	}
}
