using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of cells, _cellGap apart, that centres the cell at m_selectIndex.
/// </summary>
public class CarouselController : MonoBehaviour {
	public List<GameObject> m_cellContainer = new List<GameObject>();
	public int m_selectIndex;
	/// <summary>
	/// The cell at the centre, or -1 without cells.
	/// </summary>
	public int m_centerCellIndex = -1;
	public float _cellGap;

	void Update() {
		m_centerCellIndex = m_cellContainer.Count == 0 ? -1 : Math.Max(0, Math.Min(m_selectIndex, m_cellContainer.Count - 1));
		for (int i = 0; i < m_cellContainer.Count; i++) {
			m_cellContainer[i].transform.localPosition = new Vector3((i - m_centerCellIndex) * _cellGap, 0, 0);
		}
	}

	/// <summary>
	/// Appends a cell showing desc; a click on it hands index, oldindex, type and o to
	/// deviceselector.oncatselchange.
	/// </summary>
	public void AddCell(int index, string desc, GameObject o, int oldindex, int type) {
		GameObject cell = new GameObject(desc);
		cell.transform.SetParent(transform, false);
		CellController cc = cell.AddComponent<CellController>();
		cc._desc = cell.AddComponent<Text>();
		cc._desc.text = desc;
		cc._index = index;
		cc._oldindex = oldindex;
		cc._type = type;
		cc._o = o;
		m_cellContainer.Add(cell);
	}

	public void RemoveCell(int i) {
		Destroy(m_cellContainer[i]);
		m_cellContainer.RemoveAt(i);
	}
}
