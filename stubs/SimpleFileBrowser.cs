// Stand-in for the SimpleFileBrowser file dialog: a console dialog that prints its title and reads
// a path from standard input; an empty line or the end of input cancels.
using System;
using System.IO;

namespace SimpleFileBrowser {
	public static class FileBrowserHelpers {
		public static int Mode;
	}

	public static class FileBrowser {
		public delegate void OnSuccess(string path, bool exists, bool delete, bool readOnly, int id);
		public delegate void OnCancel();
		public static int Mode;
		public static string lang;

		public static void reset() {
		}
		public static void SetFilters(bool showAllFilesFilter, string[] extensions) {
		}

		public static void ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, bool folderMode, string initialPath,
			string title, string loadButtonText, string cancelButtonText, string extra) {
			Console.WriteLine(title + ": ");
			string path = Console.ReadLine();
			if (string.IsNullOrEmpty(path))
				onCancel?.Invoke();
			else
				onSuccess(path, File.Exists(path), false, false, 0);
		}
	}
}
