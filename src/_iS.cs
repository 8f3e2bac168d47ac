namespace iscratch {
	/// <summary>
	/// A scratch program: its blocks.
	/// </summary>
	public struct _iS {
		public _iSi[] _iSis;
	}
}
