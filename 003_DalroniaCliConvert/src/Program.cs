/*
 * Converts a source document to PDF, XPS, PS or TIFF from the command line. Main passes the
 * arguments to ParseArguments, which reads them in a fixed order (optional source-format flag,
 * source path, -xsl, -output, -format, -conf, -w), works out the output format and path, then
 * calls Convert and prints the returned log. ParseArguments returns null on success, or an error
 * message that Main prints with the embedded usage text. parseParameter moves a shared index
 * through the arguments, so each option can be taken at most once and only in its own position.
 */
using System;
using System.IO;
using System.Reflection;
using Dalronia.Publisher;

namespace Dalronia.Cli.Convert
{
    internal class ConverterProgram
    {
        private const string ApplicationID = "xml2pdf";

        private static APLog Convert(
            string source,
            APSourceFormat sourceFormat,
            string xslt,
            string output,
            APDestinationFormat outputFormat,
            APConfig config)
        {
            APEngine.Init(ApplicationID);
            
            APLog log = new APLog();

            using (APDestination appender = APDestination.Create(output, outputFormat, config))
            {
                using(APSource source_document = APSource.Create(source, sourceFormat))
                {
                    // A null or empty stylesheet path skips the transform.
                    if(xslt != null && xslt.Length > 0)
                    {
                        source_document.ApplyXSLT(APSource.CreateXSLT(xslt));
                    }

                    log.Add(APEngine.Append(source_document, appender));
                }
                
                // The source is already disposed by this point; Save runs only if the append was
                // logged as successful, so a failed append leaves the destination unsaved.
                if (log.Succeed)
                {
                    log.Add(appender.Save());
                }
            }

            return log;
        }

        /// <summary>
        /// Lists every flag the parser knows, so that parseParameter can refuse a flag where a
        /// value is expected.
        /// </summary>
        private static bool IsParameter(string param)
        {
            switch (param)
            {
                case "-fo": case "-svg": case "-xhtml": case "-docx": case "-wordml":
                case "-xsl": case "-output": case "-format": case "-conf": case "-w":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// With argument null it reads a bare value at args[i]; otherwise args[i] must match the
        /// flag exactly, and the flag is consumed along with the following value when requivalue is
        /// set. A mismatch returns false with i unchanged, so the caller can try the next option.
        /// </summary>
        private static bool parseParameter(string argument, bool requivalue, ref string value, string[] args, ref int i)
        {
            if(i >= args.Length)
            {
                return false;
            }

            if (argument != null && argument != args[i])
            {
                return false;
            }
            
            if(argument != null)
            {
                i++;
                if (!requivalue)
                {
                    return true;
                }

                // From here on a false result leaves i already past the flag.
                if (i >= args.Length)
                {
                    return false;
                }
            }

            // A value that is itself a flag is rejected, so "-output -w" gives false.
            if (IsParameter(args[i]))
            {
                return false;
            }

            value = args[i];
            i++;
            return true;
        }

        private static string ParseArguments(string[] args)
        {
			string value = null;
			int i = 0;

			// Source
			APSourceFormat source_format = APSourceFormat.Unknown;
			// At most one source-format flag is accepted, and only as the first argument. Without
			// one, the format stays Unknown.
			if(parseParameter("-fo", false, ref value, args, ref i)) source_format = APSourceFormat.FO;
			else if(parseParameter("-svg", false, ref value, args, ref i)) source_format = APSourceFormat.SVG;
			else if(parseParameter("-docx", false, ref value, args, ref i)) source_format = APSourceFormat.Word2007DocX;
			else if(parseParameter("-wordml", false, ref value, args, ref i)) source_format = APSourceFormat.Word2003Xml;
			else if(parseParameter("-xhtml", false, ref value, args, ref i)) source_format = APSourceFormat.XHTML;

			string source = null;
			if(!parseParameter(null, true, ref source, args, ref i))
            {
                return "<source> parameter is not specified";
            }

			// XSL
			string xsl = null;
			parseParameter("-xsl", true, ref xsl, args, ref i);

			// Output
			string output = null;
			parseParameter("-output", true, ref output, args, ref i);

			// Format
			if(!parseParameter("-format", true, ref value, args, ref i))
			{
				// With neither -format nor -output, output becomes "result.pdf", its extension
				// ".pdf" becomes "pdf", and the output is PDF.
				if (output == null)
				{
					output = "result.pdf";
				}

				value = Path.GetExtension(output);
				if(value.Length == 0)
				{
					return "Can not determine output format";
				}

				// Drops the leading dot that GetExtension returns.
				value = value.Substring(1);
			}

			APDestinationFormat output_format;
			// The match ignores case, so "TIF" and "tiff" both select TIFF.
			switch(value.ToLower())
			{
				case "pdf": output_format = APDestinationFormat.PDF; break;
				case "xps": output_format = APDestinationFormat.XPS; break;
				case "ps": output_format = APDestinationFormat.PS; break;
				case "tiff": case "tif": output_format = APDestinationFormat.TIFF; break;
				default: return "Unsupported output format";
			}

            // This is reached only when -format was given without -output; for example, source
            // "doc.fo" with "-format XPS" writes "doc.xps".
            if (output == null)
            {
                output = Path.ChangeExtension(source, "." + value.ToLower());
            }

            // Config
            APConfig config;
			// value is reused here and holds the config path.
			if (parseParameter("-conf", true, ref value, args, ref i))
			{
				config = APConfig.Create(value);
			}
			else
			{
				config = APConfig.Create();
			}

            // Wait for key Press
            bool wait_for_key_press = false;
            if(parseParameter("-w", false, ref value, args, ref i))
            {
                wait_for_key_press = true;
            }

            // Any argument left over, including a known flag out of its fixed order, ends parsing
            // with an error.
            if (i < args.Length)
            {
                return "To much parameters specified";
            }

			// Conversion and logging
            APLog log = Convert(source, source_format, xsl, output, output_format, config);
            // The wait flag is handed to the log's ToString along with a title naming both paths.
            Console.WriteLine(log.ToString(String.Format("Converting {0} to {1}", source, output), wait_for_key_press));
			return null;
        }

        private static void Main(string[] args)
        {
			string usage = ParseArguments(args);

			if (usage != null)
            {
                Console.WriteLine(usage);
				
                // Write help from assembly resources
                foreach (string res in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                {
                    // Every manifest resource whose name ends in "Usage.txt" is printed, so none
                    // or several may appear.
                    if (res.EndsWith("Usage.txt"))
                    {
                        using(StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(res)))
                        {
                            Console.WriteLine(sr.ReadToEnd());
                        }
					}
				}
			}
		}
	}
}
