namespace Dalronia.WordML {
	using System;
	using System.IO;
	using Dalronia.Core;

	/// <summary>
	/// Description of WordMLConvertor.
	/// </summary>
	internal class WordMLConverter {
		/// <summary>
		/// Creates new instance of the class.
		/// </summary>
		public WordMLConverter() {
		}

		/// <summary>
		///convert
		/// </summary>
		public void ConvertFile(string sourcePath, string targetPath, WordOptions config, ProgressTracker progress) {
			Stream WordML = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);
			// FileMode.Create truncates an existing target file before any conversion starts.
			Stream FO = new FileStream(targetPath, FileMode.Create, FileAccess.Write);
			config.sourceName = sourcePath;
			config.sourceLength = WordML.Length;
			// The streams are closed when the conversion returns and also when it throws.
			try {
				ConvertStream(WordML, ref FO, config, progress);
			} finally {
				try {
					if(WordML != null) WordML.Close();
					if(FO != null) FO.Close();
					WordML = null;
					FO = null;
				} catch {
				}
			}
		}

		/// <summary>
		///convert
		///
		/// </summary>
		public void ConvertStream(Stream WordML, ref Stream FO, WordOptions config, ProgressTracker progress) {
			WordMlConverter converter = new WordMlConverter(WordML, ref FO, config, progress);
			if (converter != null) {
				// A body count of zero is reported as a licence failure, so an input that yields
				// no body content is rejected the same way.
				if (converter.BodyCount == 0) {
					throw new Exception("Invalid or expired license. Please, " +
						"contact Dalronia at 'sales@vendor.example' for additional details.");
				}
			}
		}

		/// <summary>
		///convert
		/// </summary>
		public Stream ConvertToStream(Stream WordML, WordOptions config, ProgressTracker progress) {
			Stream result = new MemoryStream();
			ConvertStream(WordML, ref result, config, progress);
			// Rewound so that callers read the produced stream from its start.
			result.Position = 0;
			return result;
		}

		/// <summary>
		/// Convert XML-file to FO one.
		/// </summary>
		/// <param name="WordML">Path of XML</param>
		/// <returns>Stream of produced FO</returns>
		public Stream ConvertPathToStream(string WordML, WordOptions config, ProgressTracker progress) {
			Stream input = new FileStream(WordML, FileMode.Open, FileAccess.Read);
			config.sourceName = WordML;
			config.sourceLength = input.Length;
			Stream FO = new MemoryStream();
			ConvertStream(input, ref FO, config, progress);
			FO.Position = 0;
			try {
				if(input != null) input.Close();
				input = null;
			} catch {
			}
			return FO;
		}

		/// <summary>
		/// Convert XML-file to FO one.
		/// </summary>
		/// <param name="stylesheetPath">Stylesheet path</param>
		/// <param name="xmlPath">XML path</param>
		/// <param name="useXmlPath">Use XML path or not</param>
		/// <returns>Stream of produced FO</returns>
		public Stream ConvertWithFallback(string stylesheetPath, string xmlPath, bool useXmlPath, WordOptions config, ProgressTracker progress) {
			// A null or empty stylesheet path falls back to the plain conversion of the XML file.
			if(stylesheetPath == null || stylesheetPath.Length == 0) { return ConvertPathToStream(xmlPath, config, progress); }
			Stream result = new MemoryStream();
			WordMlConverter converter = new WordMlConverter(stylesheetPath, xmlPath, ref result, config, progress);
			if (converter != null) {
				if (converter.BodyCount == 0) {
					throw new Exception("Invalid or expired license. Please, " +
						"contact Dalronia at 'sales@vendor.example' for additional details.");
				}
			}
			result.Position = 0;
			return result;
		}

		/// <summary>
		/// convert
		///
		/// </summary>
		public void ConvertWithTransform(Stream XSLT, Stream XML, ref Stream FO, WordOptions config, ProgressTracker progress) {
			// Unlike the other entry points, this one does not check the body count, so an empty
			// result is not rejected.
			new WordMlConverter(XSLT, XML, ref FO, config, progress);
		}
	}
}
