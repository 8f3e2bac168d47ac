namespace iscratch {
	/// <summary>
	/// A scratch block: its state and what was typed into its entries.
	/// </summary>
	public struct _iSi {
		public int stat;
		public string[] entries;
	}
}
