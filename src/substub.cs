using System.Text;
using UnityEngine;

/// <summary>
/// On a robot's root: the parts register here what they offer to programs (scratch blocks,
/// Python functions, the I/O panel) and to the network.
/// </summary>
public class substub : MonoBehaviour {
	public delegate void ips_getscratchblocksandcats(ref int blkids, ref string cats, ref string blks);
	public delegate void ips_externcycle(interpretor INTER, uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count);
	public delegate void ips_externsimnoprog();
	public delegate void ips_externsim();
	public delegate void ips_getstartprog(ref string startprog, string devicename);
	public delegate void ips_addpfunctions(ref PythonSharp.Machine _machine, string devicename);
	public delegate void ips_importloaded(int pos);
	public delegate void ips_getpwords(ref string[] pwords, string devicename);
	public delegate void ips_getrkeywords(ref ipython.keyword[] rkeywords, string devicename);
	public delegate void ips_externtouis();
	public delegate void ips_externtouis2();
	public delegate void ips_externfromuis();
	public delegate void ips_externsetauto();
	public delegate void ips_externsetmanu();
	public delegate void ips_externreset();
	public delegate void ips_getnetworkpacketlen(bool forsending, ref int len);
	public delegate void ips_getnetworkpacket(ref byte[] b);
	public delegate void ips_receivenetworkpacket(byte[] b, ref int pos, int len);

	public ips_getscratchblocksandcats sgetscratchblockandcats;
	public ips_externcycle sexterncycle;
	public ips_externsimnoprog sexternsimnoprog;
	public ips_externsim sexternsim;
	public ips_getstartprog sgetstartprog;
	public ips_addpfunctions saddpfunctions;
	public ips_importloaded simportloaded;
	public ips_getpwords sgetpwords;
	public ips_getrkeywords sgetrkeywords;
	public ips_externtouis sexterntouis;
	public ips_externtouis2 sexterntouis2;
	public ips_externfromuis sexternfromuis;
	public ips_externsetauto ssetauto;
	public ips_externsetmanu ssetmanu;
	public ips_externreset sexternreset;
	public ips_getnetworkpacketlen _externgetnetworkpacketlen;
	public ips_getnetworkpacket _externgetnetworkpacket;
	public ips_receivenetworkpacket _externreceivenetworkpacket;

	/// <summary>
	/// The name as a Python identifier: letters, digits and _ stay, any other character becomes
	/// _, and a leading digit gets a _ before it.
	/// </summary>
	public static string nametopythonclass(string name) {
		StringBuilder sb = new StringBuilder();
		foreach (char c in name) {
			sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
		}
		if (sb.Length > 0 && char.IsDigit(sb[0])) {
			sb.Insert(0, '_');
		}
		return sb.ToString();
	}
}
