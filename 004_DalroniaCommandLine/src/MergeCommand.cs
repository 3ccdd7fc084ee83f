/*
 * Merges one or more source documents into a single output file through the Publisher library,
 * driven by command-line arguments. Main calls ParseCommandLine, which walks the argument array
 * with one shared index, stack, through ParseCommandLineValue. Arguments are read in a fixed
 * order: sources with their format switches and optional -xsl, then -output, -format, -conf and
 * -w. A parse error returns a message that Main prints with any embedded Usage.txt resource;
 * otherwise Append does the merge and its log is printed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using Dalronia.Publisher;

namespace Dalronia.CommandLine
{
	class MergeCommand
	{
		private const string VERSION = "1.1.0.0";

		/// <summary>
		/// Walks three parallel lists by one index, so source, sourceFormats and xsl must have the
		/// same length; ParseCommandLine adds one entry to each per source. Stops at the first
		/// entry after which the log no longer reports success, and then skips Save.
		/// </summary>
		private static APLog Append(ArrayList source, ArrayList sourceFormats, ArrayList xsl, string output, APDestinationFormat outputFormat, APConfig config)
		{
			APEngine.Init(VERSION);
			APLog log = new APLog();
			using (APDestination d = APDestination.Create(output, outputFormat, config))
			{
				for (int i = 0; i < source.Count; i++)
				{
					string s = source[i] as string;
					string x = xsl[i] as string;
					APSourceFormat sourceFormat = (APSourceFormat)sourceFormats[i];
					using (APSource doc = APSource.Create(s, sourceFormat))
					{
						// A null or empty XSL path means the source is appended untransformed.
						if (x != null && x.Length > 0)
						{
							doc.ApplyXSLT(APSource.CreateXSLT(x));
						}
						log.Add(APEngine.Append(doc, d));
						if (!log.Succeed)
						{
							break;
						}
					}
				}
				if (log.Succeed)
				{
					log.Add(d.Save());
				}
			}
			return log;
		}

		/// <summary>
		/// Any recognised switch counts as a delimiter, so a switch is never read as a value: in
		/// "-output -w", -output gets no path.
		/// </summary>
		private static bool IsDelimiter(string value)
		{
			string v = value;
			switch (v)
			{
				case "-fo":
				case "-svg":
				case "-xhtml":
				case "-docx":
				case "-wordml":
				case "-xsl":
				case "-output":
				case "-format":
				case "-conf":
				case "-w":
					return true;
			}
			return false;
		}

		/// <summary>
		/// With a null name, reads the current argument as a bare value. With a name, the argument
		/// must match it exactly; flags return true once it is skipped. If a value is required but
		/// the arguments end or the next one is a switch, this returns false with stack already
		/// moved past the name.
		/// </summary>
		private static bool ParseCommandLineValue(string name, bool isValueRequired, ref string value, string[] args, ref int stack)
		{
			if (stack >= args.Length)
			{
				return false;
			}
			if (name == null || name == args[stack])
			{
				if (name != null)
				{
					stack++;
					if (!isValueRequired)
					{
						return true;
					}
					if (stack >= args.Length)
					{
						return false;
					}
				}
				if (IsDelimiter(args[stack]))
				{
					return false;
				}
				value = args[stack];
				stack++;
				return true;
			}
			return false;
		}

		private static string ParseCommandLine(string[] args)
		{
			string value = null;
			int stack = 0;
			ArrayList source = new ArrayList();
			ArrayList sourceFormats = new ArrayList();
			ArrayList xsl = new ArrayList();
			// Kept across loop passes, so a format switch applies to its source and every later
			// one until the next switch: "-svg a b" gives both SVG.
			APSourceFormat sourceFormat = APSourceFormat.Unknown;
			while (true)
			{
				// check sourceFormat option
				if (ParseCommandLineValue("-fo", false, ref value, args, ref stack))
				{
					sourceFormat = APSourceFormat.FO;
				}
				else if (ParseCommandLineValue("-svg", false, ref value, args, ref stack))
				{
					sourceFormat = APSourceFormat.SVG;
				}
				else if (ParseCommandLineValue("-docx", false, ref value, args, ref stack))
				{
					sourceFormat = APSourceFormat.Word2007DocX;
				}
				else if (ParseCommandLineValue("-wordml", false, ref value, args, ref stack))
				{
					sourceFormat = APSourceFormat.Word2003Xml;
				}
				else if (ParseCommandLineValue("-xhtml", false, ref value, args, ref stack))
				{
					sourceFormat = APSourceFormat.XHTML;
				}
				// search for single source
				string xhtmlStr = null;
				// The source list ends at the first argument that is not a bare value, such as
				// -output, or at the end of the arguments.
				if (!ParseCommandLineValue(null, true, ref xhtmlStr, args, ref stack))
				{
					break;
				}
				string xslStr = null;
				// Optional; a null entry is still added below to keep the lists aligned.
				ParseCommandLineValue("-xsl", true, ref xslStr, args, ref stack);
				source.Add(xhtmlStr);
				sourceFormats.Add(sourceFormat);
				xsl.Add(xslStr);
			}
			if (source.Count == 0)
			{
				return "<source> parameter is not specified";
			}
			// search for output path
			string outputStr = null;
			ParseCommandLineValue("-output", true, ref outputStr, args, ref stack);
			if (!ParseCommandLineValue("-format", true, ref value, args, ref stack))
			{
				if (outputStr == null)
				{
					outputStr = "result.pdf";
				}
				// The format comes from the extension: "out.xps" gives ".xps", then "xps".
				value = Path.GetExtension(outputStr);
				if (value.Length == 0)
				{
					return "Can not determine output format";
				}
				value = value.Substring(1);
			}
			APDestinationFormat outputFormat;
			string v;
			if ((v = value.ToLower()) == null)
			{
				return "Unsupported output format";
			}
			switch (v)
			{
				case "xps":
					outputFormat = APDestinationFormat.XPS;
					break;
				case "tiff":
				case "tif":
					outputFormat = APDestinationFormat.TIFF;
					break;
				case "pdf":
					outputFormat = APDestinationFormat.PDF;
					break;
				case "ps":
					outputFormat = APDestinationFormat.PS;
					break;
				default:
					return "Unsupported output format";
			}

			// When -format is given without -output, the path is still result.pdf whatever the
			// format.
			if (outputStr == null)
			{
				outputStr = "result.pdf";
			}

			// search for config path
			APConfig config = null;
			if (ParseCommandLineValue("-conf", true, ref value, args, ref stack))
			{
				config = APConfig.Create(value);
			}
			else
			{
				config = APConfig.Create();
			}
			// search for -w option
			bool dispWarnings = false;
			if (ParseCommandLineValue("-w", false, ref value, args, ref stack))
			{
				dispWarnings = true;
			}
			// Any leftover argument, including an option out of the order above, is an error.
			if (stack < args.Length)
			{
				return "To much parameters specified";
			}

			APLog log = Append(source, sourceFormats, xsl, outputStr, outputFormat, config);
			Console.WriteLine(log.ToString("Merge", dispWarnings));
			// Returns null even when the merge failed, so usage is only shown for parse errors.
			return null;
		}

		static void Main(string[] args)
		{
			string error = ParseCommandLine(args);
			if (error != null)
			{
				Console.WriteLine(error);
				foreach (string resourceName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
				{
					if (resourceName.EndsWith("Usage.txt"))
					{
						using (System.IO.StreamReader reader = new System.IO.StreamReader(
							Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
						{
							Console.WriteLine(reader.ReadToEnd());
						}
					}
				}
			}
		}
	}
}
