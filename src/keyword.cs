namespace ipython {
	/// <summary>
	/// A Python name as written in a program (o) and as registered on the machine (n).
	/// </summary>
	public struct keyword {
		public string o;
		public string n;
	}
}
