using System.Globalization;

/// <summary>
/// What the scratch interpreter offers to the blocks of the parts.
/// </summary>
public class interpretor {
	/// <summary>
	/// The number typed in the entry of block count that the mask selects (bit n for entry n);
	/// 0 when it does not parse.
	/// </summary>
	public double computevalue(ref iscratch._iS piS, uint count, int mask) {
		int n = 0;
		while (n < 31 && (mask & (1 << n)) == 0) {
			n++;
		}
		string[] entries = piS._iSis[count].entries;
		double v;
		if (entries != null && n < entries.Length && double.TryParse(entries[n], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
			return v;
		}
		return 0;
	}
	public void setstat(ref int stat, int value) {
		stat = value;
	}
}
