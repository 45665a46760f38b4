using System;
using System.IO;

namespace LR.IO
{
	/// <summary>
	/// File name helpers.
	/// </summary>
	public static class FileLib
	{
		/// <summary>
		/// fname relative to the current folder when the file lies under it, else fname unchanged.
		/// </summary>
		public static string RelativeName(string fname)
		{
			string dir = Directory.GetCurrentDirectory();
			if (!dir.EndsWith(Path.DirectorySeparatorChar)) dir += Path.DirectorySeparatorChar;
			return fname.StartsWith(dir, StringComparison.Ordinal) ? fname.Substring(dir.Length) : fname;
		}
	}
}
