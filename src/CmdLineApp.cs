/*
 * Declared options are matched against the leading arguments of the command line, and each match
 * records its value and that it was given. The arguments that remain are kept in m_opttail.
 * AdjustCmdLineOptions then decides whether Main runs or the usage is printed. Derived classes
 * must declare their options with AddCmdLineOption before calling Enter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LR.App
{
	/// <summary>
	/// Base of a command-line program: reads the options that the program declares, then runs it.
	/// </summary>
	public abstract class CmdLineApp
	{
		protected CmdLineApp()
		{
		}

		protected void AddCmdLineOption(string name, char shortName, bool hasValue, bool required, string defaultValue, string syntax, string description)
		{
			m_options.Add(new Option { Name = name, ShortName = shortName, HasValue = hasValue, Required = required, Value = defaultValue, Syntax = syntax, Description = description });
		}

		/// <summary>
		/// Runs the program: 1 with the usage for a bad command line, 2 with the message for an
		/// error, else what Main returns.
		/// </summary>
		public int Enter(string[] args)
		{
			int i = 0;
			// Parsing stops at the first argument not starting with "-"; that argument and all
			// after it become the tail.
			for (; i < args.Length && args[i].StartsWith("-"); i++)
			{
				Option opt = m_options.Find(o => args[i] == "-" + o.ShortName || args[i] == "--" + o.Name);
				// A value option takes the next argument, so "-x" given last makes ++i reach
				// args.Length and yields the usage.
				if (opt == null || opt.HasValue && ++i == args.Length) return Usage();
				if (opt.HasValue) opt.Value = args[i];
				opt.Given = true;
			}
			// When every argument was an option, i equals args.Length and the tail is an empty
			// array.
			m_opttail = args[i..];

			try
			{
				return AdjustCmdLineOptions() ? Main() : Usage();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 2;
			}
		}

		protected virtual bool AdjustCmdLineOptions()
		{
			// The default check passes only when every required option was given.
			return m_options.TrueForAll(o => !o.Required || o.Given);
		}

		protected virtual string[] UsageLines
		{
			get { return new string[0]; }
		}

		protected virtual string[] UsageLinesAfter
		{
			get { return new string[0]; }
		}

		protected abstract int Main();

		protected bool IsOptionSet(char shortName)
		{
			return Find(shortName).Given;
		}

		protected Encoding GetEncoding(char shortName)
		{
			string name = Find(shortName).Value;
			// An encoding name that GetEncoding rejects throws, and Enter turns that into exit
			// code 2 when called from Main.
			return name == "default" ? Encoding.Default : Encoding.GetEncoding(name);
		}

		protected TextReader StdIn
		{
			get { return Console.In; }
		}

		protected TextWriter StdOut
		{
			get { return Console.Out; }
		}

		#region Private Definitions
		int Usage()
		{
			foreach (string line in UsageLines) StdOut.WriteLine(line);
			// Each syntax is left-aligned in a ten-character column ahead of its description.
			foreach (Option o in m_options) StdOut.WriteLine("  {0,-10}{1}", o.Syntax, o.Description);
			foreach (string line in UsageLinesAfter) StdOut.WriteLine(line);
			return 1;
		}

		Option Find(char shortName)
		{
			return m_options.Find(o => o.ShortName == shortName);
		}

		class Option
		{
			public string Name, Value, Syntax, Description;
			public char ShortName;
			public bool HasValue, Required, Given;
		}

		List<Option> m_options = new List<Option>();
		protected string[] m_opttail;
		#endregion
	}
}
