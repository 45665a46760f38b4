using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Shell.NET.Core.Engines
{
	/// <summary>
	/// Searches files or a reader for a pattern and reports what it selects through its events.
	/// </summary>
	public class GrepEngine
	{
		public delegate void FileMatch(string fname);
		public delegate void FileCount(string fname, int count);
		public delegate void LineMatch(string fname, int lineno, string line);

		public event FileMatch OnFileMatch;
		public event FileCount OnFileCount;
		public event LineMatch OnLineMatch;

		public string   Pattern { get; set; }
		public Encoding OptEncoding { get; set; }
		public bool OptLineno { get; set; }
		public bool OptReverse { get; set; }
		public bool OptFileMode { get; set; }
		public bool OptCountMode { get; set; }
		public bool OptRegex { get; set; }
		public bool OptErrCode { get; set; }
		public bool OptFirstOnly { get; set; }
		public bool OptIgnoreCase { get; set; }

		/// <summary>
		/// Searches each file that the patterns name; the file-name part of a pattern may hold * and ?.
		/// Returns the number of selected lines in all of them.
		/// </summary>
		public int DoGrep(string[] filePatterns)
		{
			int matched = 0;
			foreach (string pattern in filePatterns)
			{
				string full = Path.GetFullPath(pattern);
				string[] files = Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full));
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					using (StreamReader reader = new StreamReader(file, OptEncoding))
					{
						matched += DoGrep(reader, file);
					}
				}
			}
			return matched;
		}

		/// <summary>
		/// Searches the lines of reader, reporting them under fname. Returns the number of selected
		/// lines it counted.
		/// </summary>
		public int DoGrep(TextReader reader, string fname)
		{
			Regex regex = OptRegex ? new Regex(Pattern, OptIgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None) : null;
			StringComparison comparison = OptIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			int count = 0, lineno = 0;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				lineno++;
				bool found = regex != null ? regex.IsMatch(line) : line.IndexOf(Pattern, comparison) >= 0;
				if (found == OptReverse) continue;

				count++;
				if (OptErrCode) break;
				if (OptFileMode)
				{
					OnFileMatch(fname);
					break;
				}
				if (!OptCountMode) OnLineMatch(fname, lineno, line);
				if (OptFirstOnly) break;
			}

			if (OptCountMode && !OptErrCode && !OptFileMode) OnFileCount(fname, count);
			return count;
		}
	}
}
