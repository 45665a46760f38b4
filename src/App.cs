/*
 * Command-line grep front end. The constructor registers the options. AdjustCmdLineOptions copies
 * the parsed flags, the pattern and the file list into a GrepEngine. Main subscribes to the
 * engine's three events and runs the search over the listed files or over standard input. The
 * event handlers do all the output formatting, writing file names, counts or matched lines to
 * standard output. Main relies on AdjustCmdLineOptions having filled m_engine and m_files.
 */
using System;
using Shell.NET.Core.Engines;
using LR.App;
using LR.IO;

namespace Shell.NET.Grep
{
	public class App : CmdLineApp
	{
		protected App() : base()
		{
			AddCmdLineOption("count-only",   'c', false, false,   "false", "-c", "give only a count of matched lines for each file.");
			AddCmdLineOption("encoding",     'e', true,  false, "default", "-e type", "encoding type of the files.");
			AddCmdLineOption("no-filename",  'h', false, false,   "false", "-h", "do not output the filename in front of the matched lines.");
			AddCmdLineOption("ignore-case",  'i', false, false,   "false", "-i", "ignore case of letters.");
			AddCmdLineOption("files-only",   'l', false, false,   "false", "-l", "give only the name of the files containing a match.");
			AddCmdLineOption("line-number",  'n', false, false,   "false", "-n", "give line numbers of matched lines.");
			AddCmdLineOption("regex",        'r', false, false,   "false", "-r", "treat regex as a regular expression.");
			AddCmdLineOption("error-code",   's', false, false,   "false", "-s", "result code only: 100: no match, 101: match found, other: error.");
			AddCmdLineOption("first-only",   't', false, false,   "false", "-t", "stop search after first match of each file.");
			AddCmdLineOption("reverse",      'v', false, false,   "false", "-v", "give lines that do not match");
		}

		protected override string[] UsageLines
		{
			get 
			{
				return new string[] {
					"usage: Grep [options] regex filepattern*"
				};
			}
		}


		protected override string[] UsageLinesAfter
		{
			get 
			{
				return new string[] {
						"Notes:",
						"------",
						" * The input encoding type can be any of the .NET supported encoding,",
						"   including default, ascii, utf-7, utf-8, and utf-16."
				};
			}
		}


		protected override bool AdjustCmdLineOptions()
		{
			if (!base.AdjustCmdLineOptions()) return false;

			// Without at least one non-option argument there is no pattern to search for, so the
			// command line is rejected.
			if (m_opttail == null || m_opttail.Length < 1) return false;

			m_optNoFile         = IsOptionSet('h');
			m_engine.OptLineno  = IsOptionSet('n');
			m_engine.OptReverse = IsOptionSet('v');
			m_engine.OptFileMode= IsOptionSet('l');
            m_engine.OptCountMode = IsOptionSet('c');
			m_engine.OptRegex   = IsOptionSet('r');
			m_engine.OptErrCode = IsOptionSet('s');
			m_engine.OptFirstOnly = IsOptionSet('t');
			m_engine.OptIgnoreCase = IsOptionSet('i');
			m_engine.Pattern    = m_opttail[0];
			m_engine.OptEncoding = GetEncoding('e');

			// Only the arguments after the pattern are file patterns. With none, m_files stays
			// null and Main reads standard input instead.
			if (m_opttail.Length > 1)
			{
				m_files = new string[m_opttail.Length - 1];
				for (int i = 0; i < m_files.Length; i++) m_files[i] = m_opttail[i + 1];
			}

			return true;
		}


		protected override int Main()
		{
            int matched = 0;

            m_engine.OnFileMatch += new GrepEngine.FileMatch(OnFileMatch);
            m_engine.OnFileCount += new GrepEngine.FileCount(OnFileCount);
            m_engine.OnLineMatch += new GrepEngine.LineMatch(OnLineMatch);


            if (m_files != null)
            {
                matched = m_engine.DoGrep(m_files);
            }
            else
            {
                // Standard input has no file name, so the name prefix is turned off and DoGrep is
                // given an empty name.
                m_optNoFile = true;
                matched = m_engine.DoGrep(StdIn, "");
            }

            // With -s the exit code reports only whether anything matched: a nonzero result gives
            // 101 and zero gives 100. Without -s the result is 0 whatever matched.
            if (m_engine.OptErrCode)
            {
                if (matched != 0)
                {
                    return 101;
                }
                else
                {
                    return 100;
                }
            }

            return 0;
		}


        void OnFileMatch(string fname)
        {
            StdOut.WriteLine("{0}:", fname);
        }

        void OnLineMatch(string fname, int lineno, string line)
        {
            if (!m_optNoFile)
            {
                // The prefix is the name as FileLib.RelativeName returns it, not the raw path
                // given to the handler.
                StdOut.Write("{0}:", FileLib.RelativeName(fname));
            }

            if (m_engine.OptLineno)
            {
                StdOut.Write("{0,5:G}:", lineno);
            }

            StdOut.WriteLine("{0}", line);
        }

        void OnFileCount(string fname, int count)
        {
            StdOut.WriteLine("{0}:{1}", FileLib.RelativeName(fname), count);
        }

		#region Private Defintions
		[STAThread]
		static void Main(string[] args)
		{
			// The value returned by Enter becomes the process exit code.
			CmdLineApp cmd = new App();
			System.Environment.Exit(cmd.Enter(args));
		}

		/// <summary>
		/// The engine holds every search option, and OnLineMatch reads OptLineno back from it when
		/// formatting output.
		/// </summary>
		GrepEngine m_engine = new GrepEngine();
		bool   m_optNoFile;
		string[] m_files;
		#endregion
	}
}
