using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cell of a CarouselController: a category (_type 0) or a device of the library.
/// </summary>
public class CellController : MonoBehaviour {
	public Text _desc;
	public int _index;
	public int _oldindex;
	public int _type;
	public GameObject _o;
	public bool ischecked;

	public void setcheck() {
		ischecked = true;
	}
	public void uncheck() {
		ischecked = false;
	}

	/// <summary>
	/// Called by the cell's button: the carousel moves to this cell, then the selector acts on it.
	/// </summary>
	public void onclick() {
		CarouselController carousel = transform.parent.GetComponent<CarouselController>();
		carousel.m_selectIndex = carousel.m_cellContainer.IndexOf(gameObject);
		deviceselector.oncatselchange(_desc.text, _index, _oldindex, _type, _o);
	}
}
