// Stand-in for the EasyMessageBox dialog library: the message is printed to the console. The
// optional parameters take the program's calls of 7, 10 and 20 arguments; only the message and
// the button text are used.
using System;

public static class EasyMessageBox {
	public static void Show(string message, object a1 = null, object a2 = null, object a3 = null, bool b4 = false, object a5 = null,
		string button = null, object a7 = null, object a8 = null, object a9 = null, object a10 = null, object a11 = null,
		object a12 = null, object a13 = null, object a14 = null, object a15 = null, bool b16 = false, object a17 = null,
		object a18 = null, object a19 = null) {
		Console.WriteLine("[" + message + "] " + button);
	}
}
