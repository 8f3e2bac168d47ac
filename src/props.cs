using System;
using UnityEngine;

/// <summary>
/// Holds the property descriptions that parts hand to the property panel.
/// </summary>
public class props {
	/// <summary>
	/// One editable property: the member propertyname of the component type on go, with its
	/// French and English labels. prefabindex picks the editor, special a variant of it, and
	/// linkedpropindex a property that edits the same member.
	/// </summary>
	public class prop {
		public Type type;
		public string propertyname;
		public string name_fr;
		public string name_en;
		public int prefabindex;
		public int special;
		public int linkedpropindex;
		public GameObject go;
	}
}
