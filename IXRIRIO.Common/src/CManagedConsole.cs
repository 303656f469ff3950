/*
 * Base class for a console program. A subclass supplies its name, description, syntax, options and
 * its work in executeInternal, then calls execute. execute checks the arguments and runs the work.
 * Missing arguments, a help switch or an escaping exception go instead through exit, which prints
 * a colored report and a help screen word-wrapped to the console width. exit then waits for a key
 * and hands the return code back. Console colors are reset once execute finishes, whatever the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using IXRIRIO.Common;
using IXRIRIO.Common.Collections;

namespace IXRIRIO.Common
{
	public abstract class CManagedConsole
	{
		/// <summary>
		/// Process return codes. getReturnCodeMessage maps each one to the text in the error
		/// report, and exit returns the code unchanged so execute can pass it on.
		/// </summary>
		protected const int OK_RETURN_CODE = 0x00000000;

		protected const int UNSPECIFIED_ERROR_RETURN_CODE = 0x00000001;

		protected const int EXCEPTION_RETURN_CODE = 0x00000002;

		protected const int MISSING_ARGUMENTS_RETURN_CODE = 0x00000003;

		protected abstract string description { get; }

		protected abstract string name { get; }

		/// <summary>
		/// Each key is printed as a caption indented four spaces, with its value wrapped below it
		/// at eight spaces.
		/// </summary>
		protected abstract Dictionary<string, string> options { get; }

		/// <summary>
		/// When true, execute stops with MISSING_ARGUMENTS_RETURN_CODE if no arguments are given;
		/// when false, it goes on to executeInternal with none.
		/// </summary>
		protected abstract bool requiresCommandLineArguments { get; }

		/// <summary>
		/// Null or empty hides the SYNTAX section of the help screen.
		/// </summary>
		protected abstract string syntax { get; }

		protected ConsoleColor captionForegroundColor
		{ get; set; }

		protected string[] commandLineArguments
		{ get; private set; }

		protected ConsoleColor defaultForegroundColor
		{ get; set; }

		protected ConsoleColor errorForegroundColor
		{ get; set; }

		protected ConsoleColor helpBackgroundColor
		{ get; set; }

		protected ConsoleColor helpCaptionForegroundColor
		{ get; set; }

		/// <summary>
		/// Sets the default palette; because the setters are protected, a subclass constructor can
		/// replace any color afterwards.
		/// </summary>
		protected CManagedConsole(string[] a_strCommandLineArguments)
		{
			commandLineArguments = a_strCommandLineArguments;

			captionForegroundColor = ConsoleColor.White;
			defaultForegroundColor = ConsoleColor.Gray;
			errorForegroundColor = ConsoleColor.Red;
			helpBackgroundColor = ConsoleColor.Blue;
			helpCaptionForegroundColor = ConsoleColor.White;
		}

		/// <summary>
		/// Returns 3 when arguments are required but absent. Returns 0 after showing help when the
		/// first argument, lowercased, is /h, -h or ?, so /H matches too. Returns 2 with the
		/// exception message when anything throws, and otherwise the result of executeInternal.
		/// Only the first argument is tested for the help switch.
		/// </summary>
		protected int execute()
		{
			int nReturnCode;

			try
			{
				if (CCollection.isNullOrEmpty(commandLineArguments) == true)
				{
					if (requiresCommandLineArguments == true)
					{
						nReturnCode = exit(MISSING_ARGUMENTS_RETURN_CODE);
						return nReturnCode;
					}
				}
				else if (commandLineArguments[0].ToLowerInvariant().CompareTo("/h") == 0 || commandLineArguments[0].ToLowerInvariant().CompareTo("-h") == 0 || commandLineArguments[0].ToLowerInvariant().CompareTo("?") == 0)
				{
					nReturnCode = exit(OK_RETURN_CODE);
					return nReturnCode;
				}

				nReturnCode = executeInternal();
				return nReturnCode;
			}
			catch (Exception exception)
			{
				nReturnCode = exit(EXCEPTION_RETURN_CODE, exception.Message);
				return nReturnCode;
			}
			finally
			{
				// Runs after every return, including those from exit, so help or error colors do
				// not stay set in the console.
				Console.ResetColor();
			}
		}

		protected abstract int executeInternal();

		[DebuggerStepThrough]
		protected int exit(int a_nReturnCode)
		{
			return exit(a_nReturnCode, String.Empty, true);
		}

		[DebuggerStepThrough]
		protected int exit(string a_strErrorMessage)
		{
			return exit(UNSPECIFIED_ERROR_RETURN_CODE, a_strErrorMessage, false);
		}

		[DebuggerStepThrough]
		protected int exit(int a_nReturnCode, string a_strErrorMessage)
		{
			return exit(a_nReturnCode, a_strErrorMessage, false);
		}

		/// <summary>
		/// Writes everything and then blocks in Console.ReadKey until a key is pressed. A nonzero
		/// code first prints, in the error color, a line such as Return code of "tool": 0x00000003
		/// (Missing argument). That line is followed by the message, if any, and the executable
		/// name with each argument. The help title, description, syntax and options follow.
		/// </summary>
		protected int exit(int a_nReturnCode, string a_strErrorMessage, bool a_bShowHelp)
		{
			AssemblyName assemblyName = Assembly.GetEntryAssembly().GetName();

			if (a_nReturnCode != OK_RETURN_CODE)
			{
				Console.WriteLine();
				Console.ForegroundColor = errorForegroundColor;
				Console.WriteLine(String.Format("Return code of \"{0}\": 0x{1} ({2})", name, a_nReturnCode.ToString("X8"), getReturnCodeMessage(a_nReturnCode)));
				if (String.IsNullOrEmpty(a_strErrorMessage) == false)
				{
					Console.WriteLine("[Error] " + a_strErrorMessage);
				}
				Console.WriteLine();
				Console.ResetColor();

				Console.ForegroundColor = captionForegroundColor;
				Console.Write("Original input: ");
				Console.ForegroundColor = defaultForegroundColor;
				Console.Write(String.Format("\"{0}.exe", assemblyName.Name));
				foreach (string strArgument in commandLineArguments)
				{
					Console.Write(String.Format(" {0} ", strArgument));
				}
				Console.WriteLine("\"");
				Console.WriteLine();
			}
			Console.WriteLine();

			Console.BackgroundColor = helpBackgroundColor;
			Console.ForegroundColor = helpCaptionForegroundColor;
			string strTitle = String.Format("{0} v{1} - HELP", name, assemblyName.Version.ToString(2));
			writeLineOnCustomBackground("");
			writeLineOnCustomBackground(strTitle, 1);
			writeLineSeparatorOnCustomBackground('-');
			Console.ForegroundColor = captionForegroundColor;
			writeLineOnCustomBackground("");
			writeLineOnCustomBackground("DESCRIPTION", 1);
			writeLineOnCustomBackground("");
			Console.ForegroundColor = defaultForegroundColor;
			writeLineOnCustomBackground(description, 2);
			writeLineOnCustomBackground("");
			if (String.IsNullOrEmpty(syntax) == false)
			{
				Console.ForegroundColor = captionForegroundColor;
				writeLineOnCustomBackground("");
				writeLineOnCustomBackground("SYNTAX", 1);
				writeLineOnCustomBackground("");
				Console.ForegroundColor = defaultForegroundColor;
				writeLineOnCustomBackground(syntax, 2);
				writeLineOnCustomBackground("");
			}
			if (CCollection.isNullOrEmpty(options) == false)
			{
				Console.ForegroundColor = captionForegroundColor;
				writeLineOnCustomBackground("");
				writeLineOnCustomBackground("OPTIONS", 1);
				writeLineOnCustomBackground("");
				foreach (KeyValuePair<string, string> option in options)
				{
					Console.ForegroundColor = captionForegroundColor;
					writeLineOnCustomBackground(option.Key, 2);
					Console.ForegroundColor = defaultForegroundColor;
					writeLineOnCustomBackground(option.Value, 4);
					writeLineOnCustomBackground("");
				}
			}

			Console.ReadKey();

			return a_nReturnCode;
		}

		/// <summary>
		/// Virtual so a subclass with its own return codes can name them; unhandled codes fall to
		/// the default text.
		/// </summary>
		protected virtual string getReturnCodeMessage(int a_nReturnCode)
		{
			switch (a_nReturnCode)
			{
				case EXCEPTION_RETURN_CODE:
					{
						return "Exception occurred";
					}
				case MISSING_ARGUMENTS_RETURN_CODE:
					{
						return "Missing argument";
					}
				case OK_RETURN_CODE:
					{
						return "Ok";
					}
				case UNSPECIFIED_ERROR_RETURN_CODE:
					{
						return "Error";
					}
				default:
					{
						return "Invalid return code!";
					}
			}
		}

		[DebuggerStepThrough]
		private void writeLineOnCustomBackground(string a_strText)
		{
			writeLineOnCustomBackground(a_strText, 0);
		}

		/// <summary>
		/// Indents two spaces per level and pads each row to one column less than the window width,
		/// so the background color fills the row without spilling onto the next. Longer text is
		/// split at single spaces and refilled word by word; the +1 counts the joining space.
		/// Example: limit 20, level 1, five four-letter words. After three words the line holds 14
		/// characters, and 14+4+2+1=21 exceeds 20, so the output is three words then two.
		/// </summary>
		private void writeLineOnCustomBackground(string a_strText, int a_nIndentationLevel)
		{
			int nSpaceCountAtBeginning = a_nIndentationLevel * 2;
			int nMaxWidth = Console.WindowWidth - 1;
			if (a_strText.Length + nSpaceCountAtBeginning > nMaxWidth)
			{
				string strCurrentText = String.Empty;
				string[] strSegments = a_strText.Split(new string[] { " " }, StringSplitOptions.None);
				for (int nSegmentIndex = 0; nSegmentIndex < strSegments.Length; nSegmentIndex++)
				{
					if (strCurrentText.Length + strSegments[nSegmentIndex].Length + nSpaceCountAtBeginning + 1 > nMaxWidth)
					{
						Console.WriteLine(String.Format("{0}{1}", "".PadLeft(nSpaceCountAtBeginning), strCurrentText).PadRight(nMaxWidth));
						strCurrentText = String.Empty;
					}

					if (String.IsNullOrEmpty(strCurrentText) == false)
					{
						strCurrentText += " ";
					}
					strCurrentText += strSegments[nSegmentIndex];
				}
				if (String.IsNullOrEmpty(strCurrentText) == false)
				{
					Console.WriteLine(String.Format("{0}{1}", "".PadLeft(nSpaceCountAtBeginning), strCurrentText).PadRight(nMaxWidth));
					return;
				}
			}
			else
			{
				Console.WriteLine(String.Format("{0}{1}", "".PadLeft(nSpaceCountAtBeginning), a_strText).PadRight(nMaxWidth));
			}
		}

		/// <summary>
		/// Draws a full row of the given character and then a blank row, both in the current
		/// background color.
		/// </summary>
		private void writeLineSeparatorOnCustomBackground(char a_strSeparatorToken)
		{
			Console.WriteLine("".PadRight(Console.WindowWidth - 1, a_strSeparatorToken));
			Console.WriteLine("".PadRight(Console.WindowWidth - 1));
		}
	}
}
