/*
 * Converts an Open XML WordprocessingML package into one XML document in the older w:wordDocument
 * vocabulary of the 2003 wordml namespace, and returns it as a UTF-8 MemoryStream. The constructor
 * does all the work. It loads custom XML and property parts into the shared ConversionContext and
 * gathers styles, numbering, settings, headers, footers, footnotes and hyperlink targets from the
 * main part's relationships. It then walks the main document recursively, rewriting references,
 * images, bound content controls and DOCPROPERTY fields in place. Settings, styles and numbering
 * are grafted in as leading children of the root, and a final pass of plain string replacements
 * renames markup and rebuilds the root tag.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Diagnostics;

using Dalronia.Core;
using Dalronia.Packaging.Flat;

namespace Dalronia.WordML
{
	/// <summary>
	/// Holds the state shared by one conversion: the context with custom XML parts and document
	/// properties, the default font taken from the styles, and the image naming table. The static
	/// entry points build one instance per conversion, the constructor performs the whole
	/// conversion, and the instance itself is not returned.
	/// </summary>
	internal class WordMlConverter2
	{
		/// <summary>
		/// Set by FindDefaultFont from the w:ascii font of the run defaults in the styles and read
		/// by InsertStyles, so FindDefaultFont must run first. It stays null when no such attribute
		/// exists, and then no w:fonts element is emitted.
		/// </summary>
		private string defaultFont;
		
		/// <summary>
		/// Shared by every pass. Load fills its XmlParts and document properties before the body is
		/// walked, and the walks read them back for data binding and DOCPROPERTY fields. The
		/// constructor installs its namespace manager, and every XPath query here depends on those
		/// prefixes.
		/// </summary>
		public WordMlConverter2.ConversionContext Context = new WordMlConverter2.ConversionContext();
		/// <summary>
		/// ImageIds maps an image relationship target to a number taken from ImageCounter, which
		/// only grows. Both drawing conversions use it, so two drawings that point to the same
		/// target get the same number in their generated binData name, whether they sit in a
		/// header, a footer or the body.
		/// </summary>
		public int ImageCounter = 0;
		public Hashtable ImageIds = new Hashtable();

		internal WordMlConverter2()
		{
		}

		/// <summary>
		/// Each entry point opens the package and runs the whole conversion inside the constructor.
		/// The string and stream overloads differ only in how the package is opened: Create here,
		/// Open in the alternate pair.
		/// </summary>
		public static void Convert( string source, ref Stream output )
		{
			Package doc = Package.Create( source );
			new WordMlConverter2( doc, ref output );
		}

		public static void Convert( Stream source, ref Stream output )
		{
			Package doc = Package.Create( source );
			new WordMlConverter2( doc, ref output );
		}

		public static void ConvertAlternate( string source, ref Stream output )
		{
			Package doc = Package.Open( source );
			new WordMlConverter2( doc, ref output );
		}
		
		public static void ConvertAlternate( Stream source, ref Stream output )
		{
			Package doc = Package.Open( source );
			new WordMlConverter2( doc, ref output );
		}

		/// <summary>
		/// Runs the full conversion and replaces output with a new stream positioned at zero. The
		/// order matters: custom XML and properties load first so bound controls and fields can
		/// resolve; headers, footers, footnotes and hyperlink targets are collected before the body
		/// walk that consumes them; settings, styles and numbering are grafted afterwards; and the
		/// text rewriting runs last on the serialized markup.
		/// </summary>
		internal WordMlConverter2( Package package, ref Stream output )
		{
			// Maps a footnote's w:id to that footnote's inner markup. CollectFootnotes fills it,
			// and the body walk reads it whenever it meets a footnoteReference.
			Hashtable footnotes = new Hashtable();

			// Placeholders, replaced by part streams when the matching relationship exists. The
			// has* flags below record whether that happened and decide whether each stream is
			// parsed.
			Stream mainFile = new MemoryStream();
			Stream stylesFile = new MemoryStream();
			Stream numberingFile = new MemoryStream();
			Stream settingsFile = new MemoryStream();
			
			PackagePart mainPart = null;
			PackagePart stylesPart = null;
			PackagePart numberingPart = null;
			PackagePart footnotesPart = null;
			ArrayList footerParts = new ArrayList();
			PackagePart footerPart = null;
			ArrayList headerParts = new ArrayList();
			PackagePart headerPart = null;
			ArrayList hyperlinkTargets = new ArrayList();

			bool hasStyles = false;
			bool hasNumbering = false;
			bool hasSettings = false;
			
			// The prefixes registered here are used by every SelectNodes and SelectSingleNode call
			// in this class. Because w maps to the Open XML main namespace, queries match source
			// markup, not the 2003 elements this converter creates. Content-control prefix
			// mappings are added to this same manager later.
			XmlDocument namespaceDoc = new XmlDocument();
			XmlNamespaceManager namespaceManager = new XmlNamespaceManager( namespaceDoc.NameTable );
			namespaceManager.AddNamespace("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			namespaceManager.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
			namespaceManager.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
			namespaceManager.AddNamespace("pic", "http://schemas.openxmlformats.org/drawingml/2006/picture");
			namespaceManager.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			
			Context.SetNamespaceManager( namespaceManager );

			#region Цикл прохождения по файлам документов.
			// Created before the loops but used only after the styles are read.
			// CollectStyleBorders fills it from the styles document, and ApplyStyleBorders then
			// applies it to the body, which happens even when there is no styles part.
			ParagraphBorderCache borderCache = new ParagraphBorderCache();
			// Walks the package-level relationships. The main document relationship supplies the
			// part whose own relationships drive the rest, and mainPart is dereferenced right
			// after this loop, so one must exist. Every relationship with a resolvable target is
			// also offered to Context.Load, which decides by type whether to keep it.
			foreach ( PackageRelationship part in package.Relationships )
			{
				if ( part.Type == PackageRelationshipType.WordML.Main )
				{
					PackagePart data = part.GetTargetPart();
					if ( data != null )
					{
						mainPart = part.GetTargetPart();
						mainFile = mainPart.GetStream();
					}
				}
				if ( part.GetTargetPart() != null )
				{
					Context.Load( part );
				}
			}

#endregion

			#region Цикл прохождения по файлам данных встроенных в документ, заполнение переменных для последующей обработки.
			// Custom XML relationships of the main part become ItemIdLoader entries in
			// Context.XmlParts, alongside the plain XmlDocument entries that Load adds. GetData
			// tells the two kinds apart to honour a control's store item id.
			foreach ( PackageRelationship relationship in mainPart.Relationships )
			{
				if ( relationship.Type == PackageRelationshipType.WordML.CustomXml )
				{
					ItemIdLoader loader = new ItemIdLoader();
					PackagePart data = relationship.GetTargetPart();
					if ( data != null )
					{
						loader.Load( data );
						Context.XmlParts.Add( loader );
					}
				}
			}

			// One pass over the main part's relationships. Styles, numbering and settings only
			// capture their streams here. Headers and footers are processed at once, with their
			// images and controls rewritten and the result stored in InlineContent. Hyperlink
			// targets and footnote bodies are collected for the body walk. When a type occurs more
			// than once, the later relationship replaces the earlier one.
			foreach ( PackageRelationship part in mainPart.Relationships )
			{
				if ( part.Type == PackageRelationshipType.WordML.Styles )
				{
					stylesPart = part.GetTargetPart();
					stylesFile = stylesPart.GetStream();
					hasStyles = true;
				}
				
				if ( part.Type == PackageRelationshipType.WordML.Numbering )
				{
					numberingPart = part.GetTargetPart();
					numberingFile = numberingPart.GetStream();
					hasNumbering = true;
				}
				
				if ( part.Type == PackageRelationshipType.WordML.Settings )
				{
					settingsFile = part.GetTargetPart().GetStream();
					hasSettings = true;
				}
				
				// Each footer is parsed and run through ProcessPartContent with its own part, so
				// relationship ids resolve against the footer's relationships. It is then kept in
				// footerParts, to be matched by name when the body meets a footerReference.
				if ( part.Type == PackageRelationshipType.WordML.Footer )
				{
					footerPart = part.GetTargetPart();
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load( footerPart.GetStream() );
					ProcessPartContent( doc, doc, footerPart, Context );
					footerPart.InlineContent = doc.InnerXml;
					footerParts.Add( footerPart );
					footerPart = null;
				}

				if ( part.Type == PackageRelationshipType.WordML.Header )
				{
					headerPart = part.GetTargetPart();
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load(headerPart.GetStream());
					ProcessPartContent(doc, doc, headerPart, Context);
					headerPart.InlineContent = doc.InnerXml;
					headerParts.Add( headerPart );
					headerPart = null;
				}

				// Only the target string is kept. A body hyperlink is later converted when its
				// relationship target equals one of these strings.
				if ( part.Type == PackageRelationshipType.Hyperlink )
				{
					hyperlinkTargets.Add( part.Target );
				}

				// Footnotes are not processed as a part. Their inner markup is cached by id and
				// later copied into the body in place of each reference.
				if ( part.Type == PackageRelationshipType.WordML.Footnotes )
				{
					footnotesPart = part.GetTargetPart();
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load( footnotesPart.GetStream() );
					CollectFootnotes(doc, doc, ref footnotes);
				}
			}
#endregion

			// The main document is parsed once. Every later step edits this same tree, and only
			// its final serialization reaches the output.
			XmlDocument workDoc = new XmlDocument();
			workDoc.XmlResolver = null;
			workDoc.Load( mainFile );

			// Runs before the body walk, so ProcessDocument sees the bookmarks in the form
			// BookmarkConverter leaves them.
			BookmarkConverter bookmarkConverter = new BookmarkConverter( ref workDoc );
			bookmarkConverter.Update();

			// Recursive body walk that uses the main part for relationship lookups and consumes
			// the header, footer, hyperlink and footnote data gathered above.
			ProcessDocument( workDoc,workDoc, mainPart, footerParts, headerParts, hyperlinkTargets, footnotes, Context );
			
			#region Settings
			// Settings are grafted first as w:docPr, styles second and lists third. Each Insert
			// method puts its element before the root's current first child, so the root ends up
			// ordered lists, fonts, styles, docPr, then the original children.
			if ( hasSettings )
			{
				XmlDocument docSettings = new XmlDocument();
				docSettings.XmlResolver = null;
				docSettings.Load( settingsFile );

				string settings = null;
				FindSettingsContent( docSettings, ref settings );
				InsertSettings( workDoc, workDoc, settings );
			}
#endregion

			#region Styles
			if ( hasStyles )
			{
				XmlDocument stylesDoc = new XmlDocument();
				stylesDoc.XmlResolver = null;
				stylesDoc.Load( stylesFile );

				// Style borders are collected from the untouched styles document, before
				// ConvertStyleAttributes rewrites its attribute values.
				borderCache.CollectStyleBorders( stylesDoc, Context );
				// Must come before InsertStyles, which reads the defaultFont field set here.
				FindDefaultFont( stylesDoc, stylesDoc, stylesPart );
				string docDefaults = "";
				ConvertStyleAttributes( stylesDoc, stylesDoc, mainPart, docDefaults );
				string content = null;
				FindStylesContent( stylesDoc, ref content );
				InsertStyles( workDoc, workDoc, content );
			}
#endregion

			#region Borders
			// Runs whether or not a styles part was found. BorderGroupConverter then works on the
			// tree after the style borders have been applied to it.
			borderCache.ApplyStyleBorders( ref workDoc, Context );

			BorderGroupConverter borderGroupConverter = new BorderGroupConverter(ref workDoc);
			borderGroupConverter.Update();
#endregion

			#region Numbering
			// ConvertNumbering first rewrites the numbering document in place into listDef, list
			// and ilst elements and embeds picture bullets. Only then is its inner markup copied
			// into the body as w:lists.
			if ( hasNumbering )
			{
				XmlDocument numberingDoc = new XmlDocument();
				numberingDoc.XmlResolver = null;
				numberingDoc.Load( numberingFile );
				ConvertNumbering( numberingDoc, numberingDoc, mainPart, numberingPart );

				string lists = null;
				FindNumberingContent( numberingDoc, ref lists );
				InsertLists( workDoc, workDoc, lists );
			}
			#endregion

			#region Обработка фильтра
			// Создание рабочего выходного файла.
			string xml = workDoc.OuterXml;
			// From here on the conversion works on text rather than on the tree; the root is
			// renamed by plain substring replacement.
			xml = xml.Replace( "w:document", "w:wordDocument" );
			// Elements created with prefix w under the 2003, Open XML and other namespaces all
			// serialize as w:. Deleting their xmlns declarations leaves every w: name bound to the
			// single 2003 namespace declared on the rebuilt root below. Each declaration is
			// replaced with a space so neighbouring attributes stay apart. The same is done for m,
			// v, o and aml.
			xml = xml.Replace( "xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\"", " " ); 
			xml = xml.Replace( "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"", " " ); 
			xml = xml.Replace( "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/3/main\"", " " );
			xml = xml.Replace( "xmlns:m=\"http://schemas.openxmlformats.org/officeDocument/2006/math\"", " " ); 
			xml = xml.Replace( "xmlns:v=\"urn:schemas-microsoft-com:vml\"", " " ); 
			xml = xml.Replace( "xmlns:o=\"urn:schemas-microsoft-com:office:office\"", " " );
			xml = xml.Replace("xmlns:aml=\"http://schemas.microsoft.com/aml/2001/core\"", " ");

			// Replaces the whole start tag of the root, from <w:wordDocument up to its first >,
			// with a fixed tag that declares the 2003 namespaces and the document flags. Any other
			// attributes of the original root are dropped. If the root name is not found, the
			// markup keeps its stripped declarations and no root tag is added.
			int rootStart = xml.IndexOf( "<w:wordDocument" );
			if ( rootStart != -1 )
			{
				string rootPart1 = "<w:wordDocument xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\" xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:w10=\"urn:schemas-microsoft-com:office:word\" ";
				string rootPart2 = "xmlns:sl=\"http://schemas.microsoft.com/schemaLibrary/2003/core\" xmlns:aml=\"http://schemas.microsoft.com/aml/2001/core\" xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\"";
				string rootPart3 = " xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:dt=\"uuid:C2F41010-65B3-11d1-A29F-00AA00C14882\" w:macrosPresent=\"no\" w:embeddedObjPresent=\"no\" w:ocxPresent=\"no\"";
				string rootPart4 = " xml:space=\"preserve\" xmlns:m=\"http://schemas.openxmlformats.org/officeDocument/2006/math\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/3/wordprocessingDrawing\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">";
 
				// temp is the index of the > that closes the start tag, so the removal length temp
				// - rootStart + 1 includes that character. For a 40-character root tag starting at
				// 39, temp is 78, 40 characters are removed and the new tag is inserted at 39.
				int temp = xml.IndexOf(">", rootStart + 1);

				xml = xml.Remove( rootStart, temp - rootStart + 1 );
				xml = xml.Insert(rootStart, rootPart1 + rootPart2 + rootPart3 + rootPart4);
			}
			
			// Plain substring renames from Open XML names to their 2003 spellings. They apply
			// anywhere in the text, including attribute values and text content.
			xml = xml.Replace( "w:numPr", "w:listPr" );
			xml = xml.Replace( "w:numFmt", "w:nfc" );
			xml = xml.Replace( "w:numId", "w:ilfo" );
			xml = xml.Replace( "w:lineRule", "w:line-rule" );
			xml = xml.Replace( "w:leftChars", "w:left-chars" );
			xml = xml.Replace( "w:rightChars", "w:right-chars" );
			xml = xml.Replace( "w:firstLineChars", "w:first-line-chars" );
			// Longer names that share a prefix are renamed first, so w:firstLineChars becomes
			// w:first-line-chars before w:firstLine is replaced. In the reverse order it would
			// become w:first-lineChars.
			xml = xml.Replace( "w:firstLine", "w:first-line" );
			xml = xml.Replace( "w:hangingChars", "w:hanging-chars" );
			xml = xml.Replace( "w:hRule", "w:h-rule" );
			xml = xml.Replace( "w:vMerge", "w:vmerge" );
			xml = xml.Replace( "w:ptab", "w:tab" );
			xml = xml.Replace( "w:vAnchor", "w:vanchor" );
			xml = xml.Replace( "w:hAnchor", "w:hanchor" );
			xml = xml.Replace( "w:hSpace", "w:hspace" );
			xml = xml.Replace( "w:object", "w:pict" );
			// The output is a new MemoryStream over the UTF-8 bytes, rewound so callers can read
			// it at once. The stream passed in is replaced, not written to.
			byte[] buffer = new UTF8Encoding().GetBytes( xml );
			output = new MemoryStream( buffer );
			output.Position = 0;
			#endregion
		}

		#region Расстановка атрибутов, функции-обработчики.
		/// <summary>
		/// Copies document defaults into the default styles of a styles document: docDefaults run
		/// properties go into the default character style and the default paragraph style, and
		/// paragraph properties go into the default paragraph style. Properties are matched by
		/// local name. In a matched property, missing attributes are added and existing ones are
		/// replaced only when overwrite is true, while unmatched properties are cloned and
		/// appended. With a default w:sz val=24 and a style w:sz val=20, overwrite false keeps 20
		/// and true gives 24.
		/// </summary>
		private void MergeDocumentDefaults( XmlDocument stylesDoc, bool overwrite )
		{
			#region Declarations
			XmlElement _element;
			XmlNode _node;
			
			bool state;

			XmlNode node;

			XmlNodeList defaultRunProps = stylesDoc.DocumentElement.SelectNodes( "//w:docDefaults/w:rPrDefault/w:rPr/*", Context.namespaceManager );
			XmlNodeList defaultParaProps = stylesDoc.DocumentElement.SelectNodes( "//w:docDefaults/w:pPrDefault/w:pPr/*", Context.namespaceManager );
			XmlNodeList charStyleRunProps = stylesDoc.DocumentElement.SelectNodes( "//w:style[@w:type='character' and @w:default='1']/w:rPr/*", Context.namespaceManager );
			XmlNodeList paraStyleRunProps = stylesDoc.DocumentElement.SelectNodes( "//w:style[@w:type='paragraph' and @w:default='1']/w:rPr/*", Context.namespaceManager );
			XmlNodeList paraStyleParaProps = stylesDoc.DocumentElement.SelectNodes( "//w:style[@w:type='paragraph' and @w:default='1']/w:pPr/*", Context.namespaceManager );
			XmlElement charStyleRun = stylesDoc.DocumentElement.SelectSingleNode( "//w:style[@w:type='character' and @w:default='1']/w:rPr", Context.namespaceManager ) as XmlElement;
			XmlElement paraStyleRun = stylesDoc.DocumentElement.SelectSingleNode( "//w:style[@w:type='paragraph' and @w:default='1']/w:rPr", Context.namespaceManager ) as XmlElement;
			XmlElement paraStyleParagraph = stylesDoc.DocumentElement.SelectSingleNode( "//w:style[@w:type='paragraph' and @w:default='1']/w:pPr", Context.namespaceManager ) as XmlElement;
#endregion

			#region Обработка содержимого doc.
			/*
			 *	Порядок обработки:
			 *	w:rPrDefault - содержимое styles.xml/w:styles/w:docDefaults/w:rPrDefault -> .../w:style[@w:type=character][@w:default=1]/w:rPr, .../w:style[@w:type=paragraph][@w:default=1]/w:rPr
			 *	w:pPrDefault - содержимое styles.xml/w:styles/w:docDefaults/w:pPrDefault -> .../w:style[@w:type=paragraph][@w:default=1]/w:pPr
			*/

			if ( defaultRunProps.Count != 0 ) 
			{
				// A missing w:rPr is created first and the queries re-run so the merge has a
				// target. The property list is still empty afterwards, so every default run
				// property is then cloned in.
				if ( stylesDoc.SelectSingleNode("//w:style[@w:type='character' and @w:default='1']", Context.namespaceManager) != null)
				{
					if ( charStyleRunProps.Count == 0)
					{
						_element = stylesDoc.CreateElement("w", "rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						_node = stylesDoc.SelectSingleNode("//w:style[@w:type='character' and @w:default='1']", Context.namespaceManager);
						_node.AppendChild(_element);
						charStyleRunProps = stylesDoc.DocumentElement.SelectNodes("//w:style[@w:type='character' and @w:default='1']/w:rPr/*", Context.namespaceManager);
						charStyleRun = stylesDoc.DocumentElement.SelectSingleNode("//w:style[@w:type='character' and @w:default='1']/w:rPr", Context.namespaceManager) as XmlElement;
					}

					foreach (XmlNode _ptrNode_ in defaultRunProps)
					{
						state = false;
						foreach (XmlNode _node_ in charStyleRunProps)
						{
							if (_node_.LocalName == _ptrNode_.LocalName)
							{
								state = true;
								// Existence is tested with the attribute's qualified name, such as
								// w:val, while writing uses its local name in the Open XML main
								// namespace, so the written attribute carries the same w: name.
								foreach (XmlAttribute attr in _ptrNode_.Attributes)
								{
									if ((_node_ as XmlElement).Attributes[attr.Name] != null)
									{						
										if (overwrite) 
											(_node_ as XmlElement).SetAttribute(attr.LocalName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main", attr.Value);
									}
									else
									{
										(_node_ as XmlElement).SetAttribute(attr.LocalName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main", attr.Value);
									}
								}
								break;
							}
						}
						// No property of the same name existed, so the default is deep-cloned and
						// the docDefaults subtree itself stays in place.
						if (!state)
							if (charStyleRun != null)
								charStyleRun.AppendChild(_ptrNode_.CloneNode(true));
					}
				}
			}
			// Same merge for the run properties of the default paragraph style; it runs whether or
			// not a default character style exists.
			if ( defaultRunProps.Count != 0 ) 
			{
				if ( stylesDoc.SelectSingleNode("//w:style[@w:type='paragraph' and @w:default='1']", Context.namespaceManager) != null)
				{
					if ( paraStyleRunProps.Count == 0)
					{
						_element = stylesDoc.CreateElement("w", "rPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						_node = stylesDoc.SelectSingleNode("//w:style[@w:type='paragraph' and @w:default='1']", Context.namespaceManager);
						_node.AppendChild(_element);
						paraStyleRunProps = stylesDoc.DocumentElement.SelectNodes("//w:style[@w:type='paragraph' and @w:default='1']/w:rPr/*", Context.namespaceManager);
						paraStyleRun = stylesDoc.DocumentElement.SelectSingleNode("//w:style[@w:type='paragraph' and @w:default='1']/w:rPr", Context.namespaceManager) as XmlElement;
					}

					foreach (XmlNode _ptrNode_ in defaultRunProps)
					{
						state = false;
						foreach (XmlNode _node_ in paraStyleRunProps)
						{
							if (_node_.LocalName == _ptrNode_.LocalName)
							{
								state = true;
								foreach (XmlAttribute attr in _ptrNode_.Attributes)
								{
									if ((_node_ as XmlElement).Attributes[attr.Name] != null)
									{						
										if (overwrite) 
											(_node_ as XmlElement).SetAttribute(attr.LocalName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main", attr.Value);
									}
									else
									{
										(_node_ as XmlElement).SetAttribute(attr.LocalName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main", attr.Value);
									}
								}
								break;
							}
						}
						if (!state)
							if (paraStyleRun != null)
								paraStyleRun.AppendChild(_ptrNode_.CloneNode(true));
					}
				}
			}
			// Paragraph property defaults reach only the default paragraph style; character styles
			// get no pPr target.
			if ( defaultParaProps.Count != 0 ) 
			{
				if ( stylesDoc.SelectSingleNode("//w:style[@w:type='paragraph' and @w:default='1']", Context.namespaceManager) != null)
				{
					if ( paraStyleParaProps.Count == 0 )
					{
						_element = stylesDoc.CreateElement("w", "pPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
						node = stylesDoc.SelectSingleNode("//w:style[@w:type='paragraph' and @w:default='1']", Context.namespaceManager);
						node.AppendChild(_element);
						paraStyleParaProps = stylesDoc.DocumentElement.SelectNodes("//w:style[@w:type='paragraph' and @w:default='1']/w:pPr/*", Context.namespaceManager);
						paraStyleParagraph = stylesDoc.DocumentElement.SelectSingleNode("//w:style[@w:type='paragraph' and @w:default='1']/w:pPr", Context.namespaceManager) as XmlElement;
					}
					foreach (XmlNode defaultProperty in defaultParaProps)
					{
						state = false;
						foreach (XmlNode styleProperty in paraStyleParaProps)
						{
							if (styleProperty.LocalName == defaultProperty.LocalName)
							{
								state = true;
								foreach (XmlAttribute attributeList in defaultProperty.Attributes)
								{
									if ((styleProperty as XmlElement).Attributes[attributeList.Name] != null)
									{						
										if ( overwrite ) (styleProperty as XmlElement).SetAttribute(attributeList.LocalName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main", attributeList.Value);
									}
									else
									{
										(styleProperty as XmlElement).SetAttribute(attributeList.LocalName, "http://schemas.openxmlformats.org/wordprocessingml/2006/main", attributeList.Value);
									}
								}
								break;
							}
						}
						if (!state)
							if (paraStyleParagraph != null)
								paraStyleParagraph.AppendChild(defaultProperty.CloneNode(true));
					}
				}
			}
#endregion
		}
		/// <summary>
		/// The Find*Content helpers share one pattern: a depth-first search for an element by local
		/// name that stores its inner markup in content. A match stops the descent into that
		/// element, but siblings are still visited, so with several matches the last one in
		/// document order wins. When nothing matches, content keeps the value passed in.
		/// </summary>
		private void FindHeaderContent( XmlNode node, ref string content )
		{
			if ( node.LocalName == "hdr" )
			{
				content = node.InnerXml;
			}
			else
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					FindHeaderContent( child, ref content );
				}
			}
		}
		private void FindFooterContent( XmlNode node, ref string content ) 
		{
			if ( node.LocalName == "ftr" )
			{
				content = node.InnerXml;
			}
			else
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					FindFooterContent( child, ref content );
				}
			}
		}
		/// <summary>
		/// Wraps the settings markup in w:docPr and inserts it as the first child of each element
		/// whose local name is document. A null content, which FindSettingsContent leaves when it
		/// finds no settings root, makes this a no-op.
		/// </summary>
		private void InsertSettings( XmlDocument document, XmlNode node, string content )
		{
			if ( content == null )
				return;

			if ( node.LocalName == "document" )
			{
				XmlElement headerDef = document.CreateElement("w", "docPr", "http://schemas.openxmlformats.org/wordprocessingml/2006/3/main" );
				headerDef.InnerXml = content;
				node.InsertBefore( headerDef, node.FirstChild );
			}

			foreach ( XmlNode child in node.ChildNodes )
			{
				InsertSettings( document, child, content );
			}
		}

		private void FindSettingsContent( XmlNode node, ref string content )
		{
			if (node.LocalName == "settings")
			{
				content = node.InnerXml;
			}
			else
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					FindSettingsContent( child, ref content );
				}
			}
		}

		/// <summary>
		/// Inserts the styles markup as w:styles at the front of the document element. When a
		/// default font was found, it then puts a w:fonts/w:defaultFonts element with w:ascii in
		/// front of that, so fonts precedes styles.
		/// </summary>
		private void InsertStyles( XmlDocument document, XmlNode node, string content ) 
		{
			if ( content == null )
				return;

			if ( node.LocalName == "document" )
			{
				XmlElement stylesDef = document.CreateElement("w", "styles", "http://schemas.openxmlformats.org/wordprocessingml/2006/3/main" );
				stylesDef.InnerXml = content;
				node.InsertBefore( stylesDef, node.FirstChild );

				// defaultFont is null unless FindDefaultFont ran earlier and found rFonts w:ascii
				// under the run defaults.
				if (defaultFont != null)
				{
					XmlElement _element = document.CreateElement("w", "fonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/3/main" );
					XmlElement defaultFonts = document.CreateElement("w", "defaultFonts", "http://schemas.openxmlformats.org/wordprocessingml/2006/3/main" );
					XmlAttribute attribute = document.CreateAttribute("w", "ascii", "http://schemas.microsoft.com/office/word/2003/wordml");
					attribute.Value = defaultFont;
					defaultFonts.Attributes.Append(attribute);
					_element.InsertBefore( defaultFonts, _element.FirstChild );
					node.InsertBefore( _element, node.FirstChild );
				}
			}

			foreach ( XmlNode child in node.ChildNodes )
			{
				InsertStyles( document, child, content );
			}
		}
		/// <summary>
		/// Same search as the other Find helpers, for the docDefaults element.
		/// </summary>
		private void FindDocDefaultsContent( XmlNode node, ref string content ) 
		{
			if ( node.LocalName == "docDefaults" )
			{
				content = node.InnerXml;
			}
			else
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					FindDocDefaultsContent( child, ref content );
				}
			}
		}
		private void FindStylesContent( XmlNode node, ref string content ) 
		{
			if ( node.LocalName == "styles" )
			{
				content = node.InnerXml;
			}
			else
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					FindStylesContent( child, ref content );
				}
			}
		}
		/// <summary>
		/// Rewrites style attributes in place across the whole tree. w:default 1 becomes on and any
		/// other value becomes off, and w:type numbering becomes list. Each changed attribute is
		/// removed and appended again, which moves it to the end of the attribute list. A default
		/// paragraph style gets the docDefaults markup prepended to its inner markup.
		/// </summary>
		private void ConvertStyleAttributes( XmlDocument document, XmlNode node, PackagePart part, string docDefaults )
		{
			if ( node.LocalName == "style" )
			{
				bool _default = false;
				bool type = false;
				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute attribute = (XmlAttribute) attributes.GetNamedItem( "w:default" );

				if ( attribute != null )
				{
					attributes.Remove( attribute );
					string val = attribute.Value;

					if ( val == "1" ) val = "on"; else val = "off";
		
					attribute.Value = val; 
					if ( val == "on" )	_default = true;
					attributes.Append( attribute );
				}

				attribute = (XmlAttribute) attributes.GetNamedItem( "w:type" );
				
				if ( attribute != null )
				{
					attributes.Remove( attribute );
					string val = attribute.Value;

					// Only numbering is renamed. The value paragraph marks the style as a
					// paragraph style for the docDefaults step, and all other types pass through
					// unchanged.
					if (val == "numbering")
					{
						val = "list";
					}
					if (val == "paragraph")
					{
						type = true;
					}
					
					attribute.Value = val; 
					attributes.Append( attribute );
				}
				if ( _default )
				{
					if ( type )
					{
						node.InnerXml = docDefaults + node.InnerXml;
					}
				}
			}
			
			foreach ( XmlNode child in node.ChildNodes )
			{
				ConvertStyleAttributes( document, child, part, docDefaults );
			}
		}
		/// <summary>
		/// Renames the picture-bullet elements, then wraps the numbering markup in a w:lists
		/// element in the 2003 namespace at the front of the document element. Null content makes
		/// this a no-op.
		/// </summary>
		private void InsertLists( XmlDocument document, XmlNode node, string content ) 
		{
			if ( content == null )
				return;

			if ( node.LocalName == "document" )
			{
				XmlElement lastlist = document.CreateElement("w", "lists", "http://schemas.microsoft.com/office/word/2003/wordml" );
				content = content.Replace("w:numPicBullet", "w:listPicBullet");
				content = content.Replace("w:numPicBulletId", "w:listPicBulletId");
				lastlist.InnerXml = content;
				node.InsertBefore( lastlist, node.FirstChild );
			}

			foreach ( XmlNode child in node.ChildNodes )
			{
				InsertLists( document, child, content );
			}
		}
		private void FindNumberingContent( XmlNode node, ref string content )
		{
			if ( node.LocalName == "numbering" )
			{
				content = node.InnerXml;
			}
			else
			{
				foreach ( XmlNode child in node.ChildNodes )
				{
					FindNumberingContent( child, ref content );
				}
			}
		}
		/// <summary>
		/// Converts the numbering document in place. abstractNum becomes w:listDef with its
		/// abstractNumId copied to listDefId, num becomes w:list with numId copied to ilfo, and
		/// abstractNumId becomes w:ilst with the same val. VML shapes with image data, as used for
		/// picture bullets, are resolved against the numbering part's relationships and embedded as
		/// binData.
		/// </summary>
		private void ConvertNumbering( XmlDocument document, XmlNode node, PackagePart part, PackagePart numberingPart )
		{
			if ( node.LocalName == "abstractNum" )
			{
				string innerxml = node.InnerXml;

				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute attribute = (XmlAttribute) attributes.GetNamedItem( "w:abstractNumId" );

				if ( attribute != null )
				{
					// Only the id attribute is carried over. Other attributes of the original
					// element are dropped, while its children come across through InnerXml.
					XmlElement _element = document.CreateElement( "w", "listDef", "http://schemas.microsoft.com/office/word/2003/wordml" );
					XmlAttribute attr = document.CreateAttribute( "w", "listDefId", "http://schemas.microsoft.com/office/word/2003/wordml" );
					attr.Value = attribute.Value;
					_element.Attributes.Append( attr );
					_element.InnerXml = innerxml;
					node.ParentNode.ReplaceChild( _element, node );
					// The replaced node is detached, so node moves to the parent. The later checks
					// and the final loop then run over the parent and its children, which include
					// the new element.
					node = _element.ParentNode;
				}
			}
			if ( node.LocalName == "num" )
			{
				string innerxml = node.InnerXml;

				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute attribute = (XmlAttribute) attributes.GetNamedItem( "w:numId" );
				
				if ( attribute != null )
				{
					XmlElement _element = document.CreateElement( "w", "list", "http://schemas.microsoft.com/office/word/2003/wordml" );
					XmlAttribute attr = document.CreateAttribute( "w", "ilfo", "http://schemas.microsoft.com/office/word/2003/wordml" );
					attr.Value = attribute.Value;
					_element.Attributes.Append( attr );
					_element.InnerXml = innerxml;
					node.ParentNode.ReplaceChild( _element, node );
					node = _element.ParentNode;
				}
			}
			if ( node.LocalName == "abstractNumId" )
			{
				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute attribute = (XmlAttribute) attributes.GetNamedItem( "w:val");

				if ( attribute != null )
				{
					XmlElement _element = document.CreateElement( "w", "ilst", "http://schemas.microsoft.com/office/word/2003/wordml" );
					XmlAttribute attr = document.CreateAttribute( "w", "val", "http://schemas.microsoft.com/office/word/2003/wordml" );
					attr.Value = attribute.Value;
					_element.Attributes.Append( attr );
					node.ParentNode.ReplaceChild( _element, node );
					node = _element.ParentNode;
				}
			}
			if ( node.LocalName == "shape" )
			{
				foreach ( XmlNode shapeChild in node.ChildNodes )
				{
					if ( shapeChild.LocalName == "imagedata" )
					{
						XmlAttributeCollection imageDataAttributes = shapeChild.Attributes;
						XmlAttribute titleAttribute = (XmlAttribute) imageDataAttributes.GetNamedItem( "o:title" );

						// An empty o:title is removed; a non-empty one is kept.
						if ( titleAttribute != null )
						{
							if ( titleAttribute.Value == "" )
							{
								imageDataAttributes.Remove( titleAttribute );
							}
						}

						XmlAttribute idAttribute = (XmlAttribute) imageDataAttributes.GetNamedItem( "r:id" );

						string id = null;

						if ( idAttribute != null )
						{
							id = idAttribute.Value;
						}
						
						if ( id != null )
						{
							PackageRelationship relationship = (PackageRelationship) numberingPart.Relationships[ id ];

							if ( relationship != null )
							{
								string base64Data = relationship.GetBase64Content();

								string extension = relationship.Target;
								extension = extension.Substring( extension.Length - 5, 5 );

								id = id.Replace("rId", "");
								id = "wordml://0300000" + id;

								if ( idAttribute != null )
								{
									imageDataAttributes.Remove( idAttribute );
									XmlNode srcAttribute = document.CreateNode( XmlNodeType.Attribute, "src", "" );
									srcAttribute.Value = id + extension;
									imageDataAttributes.Append( (XmlAttribute) srcAttribute );
								}

								XmlElement binData = document.CreateElement("w", "binData", "http://schemas.microsoft.com/office/word/2003/wordml");
								XmlAttribute nameAttribute = document.CreateAttribute("w", "name", "http://schemas.microsoft.com/office/word/2003/wordml");
								nameAttribute.Value = id + extension;
								binData.Attributes.Append( nameAttribute );
								binData.InnerText = base64Data;
								// The binData element is put first among the children of the
								// shape's parent, ahead of the picture that refers to it.
								node.ParentNode.PrependChild( binData );
							}
						}
					}
				}
			}

			foreach ( XmlNode child in node.ChildNodes )
			{
				ConvertNumbering( document, child, part, numberingPart );
			}
		}

		/// <summary>
		/// Records every footnote element under node by its w:id. Hashtable.Add throws when two
		/// footnotes share an id, or when a footnote has no w:id, since the key is then null. After
		/// a footnote is stored, the walk continues into its children.
		/// </summary>
		public void CollectFootnotes( XmlDocument document, XmlNode node, ref Hashtable footnotes )
		{
			if ( node.LocalName == "footnote" )
			{
				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute idAttribute = (XmlAttribute) attributes.GetNamedItem ( "w:id" );

				string id = null;
				if ( idAttribute != null )
				{
					id = idAttribute.Value;
				}

				string content = node.InnerXml;

				footnotes.Add( id, content );
			}

			foreach ( XmlNode child in node.ChildNodes )
			{
				CollectFootnotes( document, child, ref footnotes );
			}
		}

		/// <summary>
		/// Rewrites a header or footer tree in place, resolving relationship ids against that part.
		/// It converts VML image data and DrawingML drawings into embedded binData, fills bound
		/// content controls, updates DOCPROPERTY fields and imports altChunk content, then recurses
		/// into children. It matches the corresponding branches of ProcessDocument, but has no
		/// reference, footnote or hyperlink handling and does not read prefix mappings around
		/// drawings.
		/// </summary>
		private void ProcessPartContent( XmlDocument document, XmlNode node, PackagePart part, WordMlConverter2.ConversionContext context )
		{
			if ( node.LocalName == "shape" )
			{
				foreach ( XmlNode imageChild in node.ChildNodes )
				{
					if ( imageChild.LocalName == "imagedata" )
					{
						XmlAttributeCollection imageDataAttributes = imageChild.Attributes;
						XmlAttribute titleAttribute = (XmlAttribute) imageDataAttributes.GetNamedItem( "o:title" );
						
						// An empty o:title is dropped; non-empty titles stay.
						if ( titleAttribute != null && titleAttribute.Value == "" )
						{
							imageDataAttributes.Remove( titleAttribute );
						}

						XmlAttribute idAttribute = (XmlAttribute) imageDataAttributes.GetNamedItem( "r:id" );

						string changed = null;
						if ( idAttribute != null )
						{
							changed = idAttribute.Value;
						}
						
						if ( changed != null )
						{
							PackageRelationship relationship = (PackageRelationship) part.Relationships[ changed ];

							if ( relationship != null )
							{
								string base64Data = relationship.GetBase64Content();

								string extension = relationship.Target;
								extension = extension.Substring( extension.Length - 5, 5 );

								changed = changed.Replace("rId", "");
								changed = "wordml://0300000" + changed;

								if ( idAttribute != null )
								{								
									imageDataAttributes.Remove( idAttribute );
									XmlNode srcAttribute = document.CreateNode( XmlNodeType.Attribute, "src", "" );
									srcAttribute.Value = changed + extension;
									imageDataAttributes.Append ((XmlAttribute) srcAttribute );
								}

								XmlElement binData = document.CreateElement("w", "binData", "http://schemas.microsoft.com/office/word/2003/wordml");
								XmlAttribute nameAttribute = document.CreateAttribute("w", "name", "http://schemas.microsoft.com/office/word/2003/wordml");
								nameAttribute.Value = changed + extension;
								binData.Attributes.Append( nameAttribute );
								binData.InnerText = base64Data;
								node.ParentNode.PrependChild ( binData );
							}
						}
					}
				}
			}

			#region Функционал для всяких разных plug-in-ов
			{
				#region процедура обработки графики

				// Replaces a DrawingML drawing with a w:pict that holds a v:shape. Size, offsets
				// and z-order go into one CSS-like style string built in sb. The image bytes go
				// into a w:binData child prepended to the w:pict, named to match the v:imagedata
				// src.
				if ( node.LocalName == "drawing" )
				{
					XmlElement pictElement = document.CreateElement( "w", "pict", "http://schemas.microsoft.com/office/word/2003/wordml" );
					XmlElement shapeElement = document.CreateElement( "v", "shape", "urn:schemas-microsoft-com:vml" );
					pictElement.AppendChild( shapeElement );

					StringBuilder sb = new StringBuilder();

					XmlAttribute attrcx = (XmlAttribute) node.SelectSingleNode( "*/wp:extent/@cx", Context.namespaceManager );
					if ( attrcx != null )
					{
						// Extents are in EMUs, 12700 to a point, so cx=1905000 gives width:150pt.
						// UnitConverter.ToString is called with 2, as for every length written
						// here.
						double val = UnitConverter.ParseNumber( attrcx.Value ) / 12700.0;
						sb.AppendFormat( "width:{0}pt;", UnitConverter.ToString( val, 2 ) );
					}

					XmlAttribute attrcy = (XmlAttribute) node.SelectSingleNode( "*/wp:extent/@cy", Context.namespaceManager );
					if ( attrcy != null )
					{
						double val = UnitConverter.ParseNumber( attrcy.Value ) / 12700.0;
						sb.AppendFormat( "height:{0}pt;", UnitConverter.ToString( val, 2 ) );
					}

					XmlAttribute nameAttr = (XmlAttribute) node.SelectSingleNode( "*/wp:docPr/@name", Context.namespaceManager );
					if ( nameAttr != null )
					{
						XmlAttribute attrid = document.CreateAttribute( "id" );
						attrid.Value = nameAttr.Value;
						shapeElement.Attributes.Append( attrid );
					}

					XmlAttribute embedAttr = (XmlAttribute) node.SelectSingleNode( "*/a:graphic/a:graphicData/pic:pic/pic:blipFill/a:blip/@r:embed", Context.namespaceManager );
					if ( embedAttr != null )
					{
						PackageRelationship imageRel = part.Relationships[ embedAttr.Value ];
						if ( imageRel != null )
						{
							XmlElement binData = document.CreateElement( "w", "binData", "http://schemas.microsoft.com/office/word/2003/wordml" );

							string imageName = embedAttr.Value.Replace( "rId", "" );
							if ( !ImageIds.Contains( imageRel.Target ) )
							{
								ImageIds.Add( imageRel.Target, ImageCounter++ );
							}
							int chval = (int) ImageIds[imageRel.Target];
							imageName = "wordml://040000" + chval.ToString() + imageName;

							XmlAttribute attrname = document.CreateAttribute( "w", "name", "http://schemas.microsoft.com/office/word/2003/wordml" );
							attrname.Value = imageName;
							binData.Attributes.Append( attrname );

							XmlElement imageData = document.CreateElement( "v", "imagedata", "urn:schemas-microsoft-com:vml" );

							XmlAttribute a = document.CreateAttribute("src");
							a.Value = imageName;
							imageData.Attributes.Append( a );

							// Crop edges are read from the drawing's a:srcRect and added to
							// v:imagedata before it is attached.
							ApplyCropping( document, node, imageData );
							
							shapeElement.AppendChild( imageData );

							XmlElement blip = (XmlElement) node.SelectSingleNode( "*/a:graphic/a:graphicData/pic:pic/pic:blipFill/a:blip", Context.namespaceManager );
							if ( blip != null )
							{
								// A w:base64Data attribute on the blip holds the XPath that
								// AddBase64Attribute copied from a picture content control.
								// GetData resolves it against the loaded custom XML parts, and a
								// value it finds is used as the image's base64 text instead of the
								// package image.
								XmlAttribute dataAttr = (XmlAttribute) blip.Attributes[ "w:base64Data" ];
								string km = null;
								
								if ( dataAttr != null )
								{
									km = GetData( document, dataAttr.Value, "", context.XmlParts, Context.namespaceManager );
								}
								if ( km != null)
								{
									// A bound value whose last dot is four characters from the
									// end, such as photo.png (length 9, dot at 5), is treated as a
									// file name and discarded, so the package image is embedded
									// instead.
									int dotPos = km.LastIndexOf('.');
									if (dotPos == km.Length - 4)
										km = null;
								}
								if ( km != null )
								{
									binData.AppendChild( document.CreateTextNode( km ) );
									pictElement.PrependChild( binData );
								}
								else
								{
									binData.AppendChild( document.CreateTextNode( imageRel.GetBase64Content() ) );
									pictElement.PrependChild( binData );
								}
							}
							else
							{
								binData.AppendChild( document.CreateTextNode( imageRel.GetBase64Content() ) );
								pictElement.PrependChild( binData );
							}
						}
					}

					// z-index starts at 1 and becomes negative when behindDoc is 1 or true.
					// relativeHeight then sets its size and keeps the sign, so behindDoc=1 with
					// relativeHeight=5 gives z-index:-5. It is written only for anchored drawings;
					// inline ones get only size and id.
					int zIndex = 1;
					XmlElement anchor = (XmlElement) node.SelectSingleNode( "wp:anchor", Context.namespaceManager );
					if ( anchor != null )
					{
						sb.Append( "position:absolute;" );

						XmlAttribute anchorAttr = anchor.Attributes[ "allowOverlap" ];
						if ( anchorAttr != null )
						{
							switch ( anchorAttr.Value.ToLower() )
							{
								case "false":
								case "0":
									anchorAttr = document.CreateAttribute( "o", "allowoverlap", "urn:schemas-microsoft-com:office:office" );
									anchorAttr.Value = "f";
									shapeElement.Attributes.Append( anchorAttr );
									break;
							}
						}

						anchorAttr = anchor.Attributes[ "behindDoc" ];
						if ( anchorAttr != null )
						{
							switch ( anchorAttr.Value.ToLower() )
							{
								case "1":
								case "true":
									zIndex = -zIndex;
									break;
							}
						}

						anchorAttr = anchor.Attributes[ "layoutInCell" ];
						if ( anchorAttr != null )
						{
							switch ( anchorAttr.Value.ToLower() )
							{
								case "false":
								case "0":
									anchorAttr = document.CreateAttribute( "o", "allowincell", "urn:schemas-microsoft-com:office:office" );
									anchorAttr.Value = "f";
									shapeElement.Attributes.Append( anchorAttr );
									break;
							}
						}

						anchorAttr = anchor.Attributes[ "relativeHeight" ];
						if ( anchorAttr != null )
						{
							zIndex = ( zIndex > 0 ? +1 : -1 ) * UnitConverter.ToInt( anchorAttr.Value, +1 );
						}

						// Every anchored drawing gets a w10:wrap element. anchorx and anchory copy
						// the relativeFrom values, and a type is set only by a wrapSquare or
						// wrapTight child that carries a wrapText attribute.
						XmlElement wrap = document.CreateElement( "w10", "wrap", "urn:schemas-microsoft-com:office:word" );
						shapeElement.AppendChild( wrap );

						anchorAttr = (XmlAttribute) anchor.SelectSingleNode( "wp:positionH/@relativeFrom", Context.namespaceManager );
						if ( anchorAttr != null )
						{
							XmlAttribute anchorPos = document.CreateAttribute( "anchorx" );
							anchorPos.Value = anchorAttr.Value;
							wrap.Attributes.Append( anchorPos );

							sb.AppendFormat( "mso-position-horizontal-relative:{0};", anchorAttr.Value );
						}

						XmlElement posOffset = (XmlElement) anchor.SelectSingleNode( "wp:positionH/wp:posOffset", Context.namespaceManager );
						if ( posOffset != null )
						{
							int offsetInt = 0;
							double offset = 0;
							// A numeric offset is converted from EMUs to points and written both
							// as a margin and as the mso position. A value that ParseNumber
							// rejects is copied verbatim into the mso position only.
							if ( UnitConverter.ParseNumber( posOffset.InnerText, ref offsetInt, ref offset ) )
							{
								offset /= 12700.0;
								
								sb.AppendFormat( "left:0pt;" );
								sb.AppendFormat( "margin-left:{0}pt;", UnitConverter.ToString( offset, 2 ) );
								sb.AppendFormat( "mso-position-horizontal:{0}pt;", UnitConverter.ToString( offset, 2 ) );
							}
							else
							{
								sb.AppendFormat( "mso-position-horizontal:{0};", posOffset.InnerText );
							}
						}

						anchorAttr = (XmlAttribute) anchor.SelectSingleNode( "wp:positionV/@relativeFrom", Context.namespaceManager );
						if ( anchorAttr != null )
						{
							XmlAttribute anchorPos = document.CreateAttribute( "anchory" );
							anchorPos.Value = anchorAttr.Value;
							wrap.Attributes.Append( anchorPos );

							sb.AppendFormat( "mso-position-vertical-relative:{0};", anchorAttr.Value );
						}

						posOffset = (XmlElement) anchor.SelectSingleNode( "wp:positionV/wp:posOffset", Context.namespaceManager );
						if ( posOffset != null )
						{
							int offsetInt = 0;
							double offset = 0;
							if ( UnitConverter.ParseNumber( posOffset.InnerText, ref offsetInt, ref offset ) )
							{
								offset /= 12700.0;
								sb.AppendFormat( "margin-top:{0}pt;", UnitConverter.ToString( offset, 2 ) );
								sb.AppendFormat( "mso-position-vertical:{0}pt;", UnitConverter.ToString( offset, 2 ) );
							}
							else
							{
								sb.AppendFormat( "mso-position-vertical:{0};", posOffset.InnerText );
							}
						}

						foreach ( XmlNode anchorChild in anchor.ChildNodes )
						{
							switch ( anchorChild.LocalName )
							{
								case "wrapSquare":
									anchorAttr = anchorChild.Attributes[ "wrapText" ];
									if ( anchorAttr == null )
										continue;

									anchorAttr = document.CreateAttribute( "type" );
									anchorAttr.Value = "square";
									wrap.Attributes.Append( anchorAttr );
									continue;

								case "wrapTight":
									anchorAttr = anchorChild.Attributes[ "wrapText" ];
									if ( anchorAttr == null )
										continue;

									anchorAttr = document.CreateAttribute( "type" );
									anchorAttr.Value = "tight";
									wrap.Attributes.Append( anchorAttr );
									continue;
							}
						}

						sb.AppendFormat( "z-index:{0};", zIndex );
					}

					XmlAttribute attrstyle = document.CreateAttribute("style");
					attrstyle.Value = sb.ToString();
					shapeElement.Attributes.Append( attrstyle );


					// The drawing is swapped for the new w:pict. node still refers to the detached
					// drawing, so the recursion below walks the old drawing's children, not the
					// replacement.
					node.ParentNode.ReplaceChild( pictElement, node );
				}

				#endregion


				// The walk is pre-order, so a content control is handled before any drawing inside
				// it. That lets a picture control store its XPath on the blip before the drawing
				// branch reads it.
				if ( node.LocalName == "sdt" )
				{
					ProcessStructuredDocumentTag( document, node, part, context.XmlParts );
				}

				// Expects every w:fldChar to carry w:fldCharType. At a begin marker the
				// grandparent, normally the paragraph holding the run, is passed on, so
				// UpdateFieldText can gather all w:r/w:instrText of that paragraph.
				if ( node.Name == "w:fldChar" && node.Attributes["w:fldCharType"].Value == "begin" )
				{
					context.UpdateFieldText( document, node.ParentNode.ParentNode as XmlElement );
				}

				if ( node.Name == "w:fldSimple" && node.Attributes["w:instr"] != null )
				{
					context.UpdateFieldText( document, node as XmlElement );
				}


				// altChunk content is imported by ExternalContentImporter, which uses this part
				// for relationship lookups.
				if ( node.LocalName == "altChunk" )
				{
					ExternalContentImporter.InsertExternalContent( node, part );
				}
			}
			#endregion 0

			foreach ( XmlNode child in node.ChildNodes )
			{
				ProcessPartContent( document, child, part, context );
			}
		}
		
		#region ApplyCropping
		private void ApplyCropping( XmlDocument document, XmlNode node, XmlElement imageData )
		{
			XmlAttribute croptop = (XmlAttribute) node.SelectSingleNode( "*//a:srcRect/@t", Context.namespaceManager );
			XmlAttribute cropbottom = (XmlAttribute) node.SelectSingleNode( "*//a:srcRect/@b", Context.namespaceManager );
			XmlAttribute cropright = (XmlAttribute) node.SelectSingleNode( "*//a:srcRect/@r", Context.namespaceManager );
			XmlAttribute cropleft = (XmlAttribute) node.SelectSingleNode( "*//a:srcRect/@l", Context.namespaceManager );

			if ( croptop != null )
			{
				XmlNode cropAttr = document.CreateAttribute( "croptop" );
				double cropValue = System.Convert.ToDouble( croptop.Value );
				cropValue *= 65536.0 / 100000.0;
				cropAttr.Value = System.Convert.ToInt32( cropValue ) + "f";
				imageData.Attributes.Append( (XmlAttribute) cropAttr );
			}

			if ( cropbottom != null )
			{
				XmlNode cropAttr = document.CreateAttribute( "cropbottom" );
				double cropValue = System.Convert.ToDouble( cropbottom.Value );
				cropValue *= 65536.0 / 100000.0;
				cropAttr.Value = System.Convert.ToInt32( cropValue ) + "f";
				imageData.Attributes.Append( (XmlAttribute) cropAttr );
			}

			if ( cropright != null )
			{
				XmlNode cropAttr = document.CreateAttribute( "cropright" );
				double cropValue = System.Convert.ToDouble( cropright.Value );
				cropValue *= 65536.0 / 100000.0;
				cropAttr.Value = System.Convert.ToInt32( cropValue ) + "f";
				imageData.Attributes.Append( (XmlAttribute) cropAttr );
			}

			if ( cropleft != null )
			{
				XmlNode cropAttr = document.CreateAttribute( "cropleft" );
				double cropValue = System.Convert.ToDouble( cropleft.Value );
				cropValue *= 65536.0 / 100000.0;
				cropAttr.Value = System.Convert.ToInt32( cropValue ) + "f";
				imageData.Attributes.Append( (XmlAttribute) cropAttr );
			}
		}
		#endregion 
		
		/// <summary>
		/// Looks for the styles element and reads w:ascii from a child's
		/// w:rPrDefault/w:rPr/w:rFonts. If found, it returns without visiting further children;
		/// otherwise the search continues below.
		/// </summary>
		private void FindDefaultFont ( XmlDocument document, XmlNode node, PackagePart part )
		{
			if ( node.LocalName == "styles" )
			{
				XmlAttribute attr = (XmlAttribute) node.SelectSingleNode( "*/w:rPrDefault/w:rPr/w:rFonts/@w:ascii", Context.namespaceManager );
				if (attr != null)
				{
					defaultFont = attr.Value;
					return;
				}
			}

			foreach ( XmlNode child in node.ChildNodes )
			{
				FindDefaultFont( document, child, part );
			}
		}

		/// <summary>
		/// Recursive pre-order walk over the main document. It rewrites, in place, footnote
		/// references, VML image data, header and footer references, hyperlinks, drawings, content
		/// controls, DOCPROPERTY fields and altChunk elements. When a reference, footnote or
		/// hyperlink is replaced, node moves to the new element's parent, so the remaining checks
		/// and the final loop continue from there.
		/// </summary>
		private void ProcessDocument( XmlDocument document, XmlNode node, 
		 PackagePart part, ArrayList footerParts, ArrayList headerParts, ArrayList hyperlinkTargets, Hashtable footnotes, WordMlConverter2.ConversionContext context )
		{
			#region Отработано

			if ( node.LocalName == "footnoteReference" )
			{
				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute idAttribute = (XmlAttribute) attributes.GetNamedItem( "w:id" );

				string footnoteId = null;

				if ( idAttribute != null )
				{
					footnoteId = idAttribute.Value;
				}

				// A reference whose id was not collected is left unchanged. Otherwise it is
				// replaced with a w:footnote that carries the stored footnote markup, and that
				// markup is walked too, because the loop then continues from the parent.
				if ( footnotes.Contains( footnoteId ) )
				{
					string footnoteXml = (string) footnotes[ footnoteId ];
					XmlElement footnote = document.CreateElement( "w", "footnote", "http://schemas.microsoft.com/office/word/2003/wordml" );
					footnote.InnerXml = footnoteXml;
					node.ParentNode.ReplaceChild( footnote, node );
					node = footnote.ParentNode;
				}
			}
			// Same image embedding as in ProcessPartContent, resolved against the main part,
			// except that empty o:title attributes are kept here.
			if ( node.LocalName == "shape" )
			{
				foreach ( XmlNode imageChild in node.ChildNodes )
				{
					if ( imageChild.LocalName == "imagedata" )
					{
						XmlAttributeCollection imageDataAttributes = imageChild.Attributes;
						XmlAttribute idAttribute = (XmlAttribute) imageDataAttributes.GetNamedItem( "r:id" );

						string changed = null;
						if ( idAttribute != null )
						{
							changed = idAttribute.Value;
						}

						if ( changed != null )
						{
							PackageRelationship relationship = (PackageRelationship) part.Relationships[ changed ];

							if ( relationship != null )
							{
								string base64Data = relationship.GetBase64Content();
								string extension = relationship.Target;
								extension = extension.Substring( extension.Length - 5, 5 );
								changed = changed.Replace( "rId", "" );
								changed = "wordml://0300000" + changed;

								if ( idAttribute != null )
								{
									imageDataAttributes.Remove( idAttribute );
									XmlNode attributeNew = document.CreateNode( XmlNodeType.Attribute, "src", "" );
									attributeNew.Value = changed + extension;
									imageDataAttributes.Append( (XmlAttribute) attributeNew );
								}

								XmlElement binData = document.CreateElement( "w", "binData", "http://schemas.microsoft.com/office/word/2003/wordml" );
								XmlAttribute nameAttribute = document.CreateAttribute( "w", "name", "http://schemas.microsoft.com/office/word/2003/wordml" );
								nameAttribute.Value = changed + extension;
								binData.Attributes.Append( nameAttribute );
								binData.InnerText = base64Data;
								node.ParentNode.PrependChild ( binData );
							}
						}
					}
				}
			}

			// HDR

			if ( node.LocalName == "headerReference" )
			{
				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute attribute = (XmlAttribute) attributes.GetNamedItem( "r:id" );

				string id = null;

				if ( attribute != null )
				{
					id = attribute.Value;
				}

				// The reference's relationship target is compared with each collected header
				// part's name, and once a match is found w:type must be present. default maps to
				// odd, even and first keep their names, and any other type leaves the reference in
				// place.
				PackageRelationship relationship = (PackageRelationship) part.Relationships[ id ];
				if ( relationship != null )
				{
					for ( int i = 0; i < headerParts.Count; i++ )
					{
						PackagePart headerPart = (PackagePart) headerParts[i];
						if ( relationship.Target == headerPart.Name )
						{
							attribute = (XmlAttribute) attributes.GetNamedItem( "w:type" );
							if ( attribute.Value == "default" )
							{
								XmlElement header = document.CreateElement( "w", "hdr", "http://schemas.microsoft.com/office/word/2003/wordml" );
								XmlAttribute typeAttribute = document.CreateAttribute( "w", "type", "http://schemas.microsoft.com/office/word/2003/wordml" );
								typeAttribute.Value = "odd";
								header.Attributes.Append( typeAttribute );
								// ss starts with the processed InlineContent, but
								// FindHeaderContent overwrites it with the hdr markup from a fresh
								// parse of the part stream whenever one is found. InlineContent
								// therefore remains only when no hdr element exists. The even and
								// first branches start from null instead.
								string ss = headerPart.InlineContent;

								#region Process header XML content
								Stream stream = new MemoryStream();
								stream = headerPart.GetStream();
								XmlDocument headerDoc = new XmlDocument();
								headerDoc.XmlResolver = null;
								headerDoc.Load( stream );

								FindHeaderContent( headerDoc, ref ss );
	#endregion
 
								header.InnerXml = ss;
								node.ParentNode.ReplaceChild( header, node );
								node = header.ParentNode;
							}
							if ( attribute.Value == "even" )
							{
								XmlElement header = document.CreateElement( "w", "hdr", "http://schemas.microsoft.com/office/word/2003/wordml" );
								XmlAttribute typeAttribute = document.CreateAttribute( "w", "type", "http://schemas.microsoft.com/office/word/2003/wordml" );
								typeAttribute.Value = "even";
								header.Attributes.Append( typeAttribute );
								string iElement = null;

								#region Process header XML content
								Stream stream = new MemoryStream();
								stream = headerPart.GetStream();
								XmlDocument headerDoc = new XmlDocument();
								headerDoc.XmlResolver = null;
								headerDoc.Load( stream );

								FindHeaderContent( headerDoc, ref iElement );
	#endregion
 
								header.InnerXml = iElement;
								node.ParentNode.ReplaceChild( header, node );
								node = header.ParentNode;
							}
							if ( attribute.Value == "first" )
							{
								XmlElement header = document.CreateElement( "w", "hdr", "http://schemas.microsoft.com/office/word/2003/wordml" );
								XmlAttribute typeAttribute = document.CreateAttribute( "w", "type", "http://schemas.microsoft.com/office/word/2003/wordml" );
								typeAttribute.Value = "first";
								header.Attributes.Append( typeAttribute );
								string iElement = null;

								#region Process header XML content
								Stream stream = new MemoryStream();
								stream = headerPart.GetStream();
								XmlDocument headerDoc = new XmlDocument();
								headerDoc.XmlResolver = null;
								headerDoc.Load( stream );

								FindHeaderContent( headerDoc, ref iElement );
	#endregion
 
								header.InnerXml = iElement;
								node.ParentNode.ReplaceChild( header, node );
								node = header.ParentNode;
							}
						}
					}
				}
			}

			// FTR

			if ( node.LocalName == "footerReference" )
			{
				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute attribute = (XmlAttribute) attributes.GetNamedItem( "r:id" );

				string id = null;
				if ( attribute != null )
				{
					id = attribute.Value;
				}

				// Footers are matched the same way as headers, with ftr in place of hdr. Every
				// type starts its content from null and uses a fresh parse of the footer stream.
				PackageRelationship relationship = (PackageRelationship) part.Relationships[ id ];
				if ( relationship != null )
				{
					for ( int i = 0; i < footerParts.Count; i++ )
					{
						PackagePart footerPart = (PackagePart) footerParts[i];
						if ( relationship.Target == footerPart.Name )
						{
							attribute = (XmlAttribute) attributes.GetNamedItem( "w:type" );
							if ( attribute.Value == "default" )
							{
								XmlElement footer = document.CreateElement( "w", "ftr", "http://schemas.microsoft.com/office/word/2003/wordml" );
								XmlAttribute typeAttribute = document.CreateAttribute( "w", "type", "http://schemas.microsoft.com/office/word/2003/wordml" );
								typeAttribute.Value = "odd";
								footer.Attributes.Append( typeAttribute );
								string footerContent = null;

								#region Process footer XML content

								Stream stream = new MemoryStream();
								stream = footerPart.GetStream();
								XmlDocument footerDoc = new XmlDocument();
								footerDoc.XmlResolver = null;
								footerDoc.Load( stream );

								FindFooterContent( footerDoc, ref footerContent );
								
	#endregion
 
								footer.InnerXml = footerContent;
								node.ParentNode.ReplaceChild( footer, node );
								node = footer.ParentNode;
							}
							if ( attribute.Value == "even" )
							{
								XmlElement footer = document.CreateElement( "w", "ftr", "http://schemas.microsoft.com/office/word/2003/wordml" );
								XmlAttribute typeAttribute = document.CreateAttribute( "w", "type", "http://schemas.microsoft.com/office/word/2003/wordml" );
								typeAttribute.Value = "even";
								footer.Attributes.Append( typeAttribute );
								string footerContent = null;
				#region Process footer XML content
								Stream stream = new MemoryStream();
								stream = footerPart.GetStream();
								XmlDocument footerDoc = new XmlDocument();
								footerDoc.XmlResolver = null;
								footerDoc.Load( stream );

								FindFooterContent( footerDoc, ref footerContent );
								
	#endregion
 
								footer.InnerXml = footerContent;
								node.ParentNode.ReplaceChild( footer, node );
								node = footer.ParentNode;
							}
							if ( attribute.Value == "first" )
							{
								XmlElement footer = document.CreateElement( "w", "ftr", "http://schemas.microsoft.com/office/word/2003/wordml" );
								XmlAttribute typeAttribute = document.CreateAttribute( "w", "type", "http://schemas.microsoft.com/office/word/2003/wordml" );
								typeAttribute.Value = "first";
								footer.Attributes.Append( typeAttribute );
								string footerContent = null;
				#region Process footer XML content
								Stream stream = new MemoryStream();
								stream = footerPart.GetStream();
								XmlDocument footerDoc = new XmlDocument();
								footerDoc.XmlResolver = null;
								footerDoc.Load( stream );

								FindFooterContent( footerDoc, ref footerContent );
								
	#endregion
 
								footer.InnerXml = footerContent;
								node.ParentNode.ReplaceChild( footer, node );
								node = footer.ParentNode;
							}
						}
					}
				}
			}

			// Hyperlink

			if ( node.LocalName == "hyperlink" )
			{
				// With an r:id, the link is converted only when its relationship target was
				// collected from the main part's hyperlink relationships, giving a w:hlink with
				// dest set; otherwise the element is left as it is. Without an r:id, every
				// attribute is copied by local name into the 2003 namespace, and w:anchor is also
				// written as bookmark.
				string innerXml = node.InnerXml;
				XmlAttributeCollection attributes = node.Attributes;
				XmlAttribute attribute = (XmlAttribute) attributes.GetNamedItem( "r:id" );

				string id = null;

				if ( attribute != null )
				{
					id = attribute.Value;

					PackageRelationship relationship = (PackageRelationship) part.Relationships[ id ];
					if ( relationship != null )
					{
						for ( int i = 0; i < hyperlinkTargets.Count; i++ )
						{
							string dest = (string) hyperlinkTargets[i];
							if ( relationship.Target == dest )
							{
								XmlElement hlink = document.CreateElement( "w", "hlink", "http://schemas.microsoft.com/office/word/2003/wordml" );
								hlink.SetAttribute( "dest", dest );
								hlink.InnerXml = innerXml;	
								node.ParentNode.ReplaceChild( hlink, node );
								node = hlink.ParentNode;
								break;
							}
						}
					}
				} 
				else
				{
					attribute = (XmlAttribute) attributes.GetNamedItem("w:anchor");
					string bookmark = null;
					if ( attribute != null )
						bookmark = attribute.Value;

					XmlElement hlink = document.CreateElement( "w", "hlink", "http://schemas.microsoft.com/office/word/2003/wordml" );
					hlink.InnerXml = innerXml;
					foreach( XmlAttribute attrib in attributes)
						hlink.SetAttribute( attrib.LocalName, "http://schemas.microsoft.com/office/word/2003/wordml", attrib.Value );
					if ( bookmark != null )
						hlink.SetAttribute( "bookmark", "http://schemas.microsoft.com/office/word/2003/wordml", bookmark );
					node.ParentNode.ReplaceChild( hlink, node );
					node = hlink.ParentNode;
				}
			}


			#endregion 0

			#region Костыли для всяких разных plug-in-ов
			{
				#region процедура обработки графики

				if ( node.LocalName == "drawing" )
				{
					XmlElement pictElement = document.CreateElement( "w", "pict", "http://schemas.microsoft.com/office/word/2003/wordml" );
					XmlElement shapeElement = document.CreateElement( "v", "shape", "urn:schemas-microsoft-com:vml" );
					pictElement.AppendChild( shapeElement );

					StringBuilder sb = new StringBuilder();

					XmlAttribute attrcx = (XmlAttribute) node.SelectSingleNode( "*/wp:extent/@cx", Context.namespaceManager );
					if ( attrcx != null )
					{
						double val = UnitConverter.ParseNumber( attrcx.Value ) / 12700.0;
						sb.AppendFormat( "width:{0}pt;", UnitConverter.ToString( val, 2 ) );
					}

					XmlAttribute attrcy = (XmlAttribute) node.SelectSingleNode( "*/wp:extent/@cy", Context.namespaceManager );
					if ( attrcy != null )
					{
						double val = UnitConverter.ParseNumber( attrcy.Value ) / 12700.0;
						sb.AppendFormat( "height:{0}pt;", UnitConverter.ToString( val, 2 ) );
					}

					XmlAttribute nameAttr = (XmlAttribute) node.SelectSingleNode( "*/wp:docPr/@name", Context.namespaceManager );
					if ( nameAttr != null )
					{
						XmlAttribute attrid = document.CreateAttribute( "id" );
						attrid.Value = nameAttr.Value;
						shapeElement.Attributes.Append( attrid );
					}

					XmlAttribute embedAttr = (XmlAttribute) node.SelectSingleNode( "*/a:graphic/a:graphicData/pic:pic/pic:blipFill/a:blip/@r:embed", Context.namespaceManager );
					if ( embedAttr != null )
					{
						PackageRelationship imageRel = part.Relationships[ embedAttr.Value ];
						if ( imageRel != null )
						{
							XmlElement binData = document.CreateElement( "w", "binData", "http://schemas.microsoft.com/office/word/2003/wordml" );

							string imageName = embedAttr.Value.Replace( "rId", "" );
							if ( !ImageIds.Contains( imageRel.Target ) )
							{
								ImageIds.Add( imageRel.Target, ImageCounter++ );
							}
							int chval = (int) ImageIds[imageRel.Target];
							imageName = "wordml://040000" + chval.ToString() + imageName;

							XmlAttribute attrname = document.CreateAttribute( "w", "name", "http://schemas.microsoft.com/office/word/2003/wordml" );
							attrname.Value = imageName;
							binData.Attributes.Append( attrname );

							XmlElement imageData = document.CreateElement( "v", "imagedata", "urn:schemas-microsoft-com:vml" );

							XmlAttribute a = document.CreateAttribute("src");
							a.Value = imageName;
							imageData.Attributes.Append( a );

							ApplyCropping( document, node, imageData );

							shapeElement.AppendChild( imageData );

							XmlElement blip = (XmlElement) node.SelectSingleNode( "*/a:graphic/a:graphicData/pic:pic/pic:blipFill/a:blip", Context.namespaceManager );
							if ( blip != null )
							{
								XmlAttribute dataAttr = (XmlAttribute) blip.Attributes[ "w:base64Data" ];
								string km = null;

								if ( dataAttr != null )
								{									
									// Before the bound value is resolved, prefixes declared in the
									// w:prefixMappings of a data binding under the drawing are
									// registered so the XPath can use them. The parsing is the
									// same as in ProcessStructuredDocumentTag.
									XmlAttribute dataBindingPrefixAttr = (XmlAttribute) node.SelectSingleNode( "*/w:dataBinding/@w:prefixMappings", Context.namespaceManager );
									if ( dataBindingPrefixAttr != null )
									{
										try
										{
											string wholeValue = dataBindingPrefixAttr.Value, nsprefix, nsvalue;
											int startOfPreffix = wholeValue.IndexOf( "xmlns:" );
											while ( startOfPreffix != -1 )
											{
												int equalSignPos = wholeValue.IndexOf("=");
												nsprefix = "ns0";
												nsvalue = "http://schemas.openxmlformats.org/officeDocument/2006/unknown";
												if (startOfPreffix != -1 && equalSignPos != -1)
												{
													nsprefix = wholeValue.Substring(startOfPreffix + 6, equalSignPos - startOfPreffix - 6);
												}

												startOfPreffix = wholeValue.IndexOf("='");
												wholeValue = wholeValue.Substring(startOfPreffix + 2);
												nsvalue = wholeValue.Substring(0, wholeValue.IndexOf("'"));
												nsvalue.Replace("'", "");
												if (!Context.namespaceManager.HasNamespace(nsprefix))
												{
													Context.namespaceManager.AddNamespace(nsprefix, nsvalue);
												}
												if (wholeValue == "")
												{
													break;
												}
												startOfPreffix = wholeValue.IndexOf("xmlns:");
											}
										}
										catch (ArgumentOutOfRangeException)
										{
										}
									}
									km = GetData( document, dataAttr.Value, "", context.XmlParts, Context.namespaceManager );
								}
								if ( km != null)
								{
									int dotPos = km.LastIndexOf('.');
									if (dotPos == km.Length - 4)
										km = null;
								}
								if ( km != null)
								{
									binData.AppendChild( document.CreateTextNode( km ) );
									pictElement.PrependChild( binData );
								}
								else
								{
									binData.AppendChild( document.CreateTextNode( imageRel.GetBase64Content() ) );
									pictElement.PrependChild( binData );
								}
							}
							else
							{
								binData.AppendChild( document.CreateTextNode( imageRel.GetBase64Content() ) );
								pictElement.PrependChild( binData );
							}
						}
					}

					int zIndex = 1;
					XmlElement anchor = (XmlElement) node.SelectSingleNode( "wp:anchor", Context.namespaceManager );
					if ( anchor != null )
					{
						sb.Append( "position:absolute;" );

						XmlAttribute anchorAttr = anchor.Attributes[ "allowOverlap" ];
						if ( anchorAttr != null )
						{
							switch ( anchorAttr.Value.ToLower() )
							{
								case "false":
								case "0":
									anchorAttr = document.CreateAttribute( "o", "allowoverlap", "urn:schemas-microsoft-com:office:office" );
									anchorAttr.Value = "f";
									shapeElement.Attributes.Append( anchorAttr );
									break;
							}
						}

						anchorAttr = anchor.Attributes[ "behindDoc" ];
						if ( anchorAttr != null )
						{
							switch ( anchorAttr.Value.ToLower() )
							{
								case "1":
								case "true":
									zIndex = -zIndex;
									break;
							}
						}

						anchorAttr = anchor.Attributes[ "layoutInCell" ];
						if ( anchorAttr != null )
						{
							switch ( anchorAttr.Value.ToLower() )
							{
								case "false":
								case "0":
									anchorAttr = document.CreateAttribute( "o", "allowincell", "urn:schemas-microsoft-com:office:office" );
									anchorAttr.Value = "f";
									shapeElement.Attributes.Append( anchorAttr );
									break;
							}
						}

						anchorAttr = anchor.Attributes[ "relativeHeight" ];
						if ( anchorAttr != null )
						{
							zIndex = ( zIndex > 0 ? +1 : -1 ) * UnitConverter.ToInt( anchorAttr.Value, +1 );
						}

						XmlElement wrap = document.CreateElement( "w10", "wrap", "urn:schemas-microsoft-com:office:word" );
						shapeElement.AppendChild( wrap );

						anchorAttr = (XmlAttribute) anchor.SelectSingleNode( "wp:positionH/@relativeFrom", Context.namespaceManager );
						if ( anchorAttr != null )
						{
							XmlAttribute anchorPos = document.CreateAttribute( "anchorx" );
							anchorPos.Value = anchorAttr.Value;
							wrap.Attributes.Append( anchorPos );

							sb.AppendFormat( "mso-position-horizontal-relative:{0};", anchorAttr.Value );
						}

						XmlElement posOffset = (XmlElement) anchor.SelectSingleNode( "wp:positionH/wp:posOffset", Context.namespaceManager );
						if ( posOffset != null )
						{
							int offsetInt = 0;
							double offset = 0;
							if ( UnitConverter.ParseNumber( posOffset.InnerText, ref offsetInt, ref offset ) )
							{
								offset /= 12700.0;
								sb.AppendFormat( "left:0pt;" );
								sb.AppendFormat( "margin-left:{0}pt;", UnitConverter.ToString( offset, 2 ) );
								sb.AppendFormat( "mso-position-horizontal:{0}pt;", UnitConverter.ToString( offset, 2 ) );
							}
							else
							{
								sb.AppendFormat( "mso-position-horizontal:{0};", posOffset.InnerText );
							}
						}

						anchorAttr = (XmlAttribute) anchor.SelectSingleNode( "wp:positionV/@relativeFrom", Context.namespaceManager );
						if ( anchorAttr != null )
						{
							XmlAttribute anchorPos = document.CreateAttribute( "anchory" );
							anchorPos.Value = anchorAttr.Value;
							wrap.Attributes.Append( anchorPos );

							sb.AppendFormat( "mso-position-vertical-relative:{0};", anchorAttr.Value );
						}

						posOffset = (XmlElement) anchor.SelectSingleNode( "wp:positionV/wp:posOffset", Context.namespaceManager );
						if ( posOffset != null )
						{
							int offsetInt = 0;
							double offset = 0;
							if ( UnitConverter.ParseNumber( posOffset.InnerText, ref offsetInt, ref offset ) )
							{
								offset /= 12700.0;
								sb.AppendFormat( "margin-top:{0}pt;", UnitConverter.ToString( offset, 2 ) );
								sb.AppendFormat( "mso-position-vertical:{0}pt;", UnitConverter.ToString( offset, 2 ) );
							}
							else
							{
								sb.AppendFormat( "mso-position-vertical:{0};", posOffset.InnerText );
							}
						}

						foreach ( XmlNode anchorChild in anchor.ChildNodes )
						{
							switch ( anchorChild.LocalName )
							{
								case "wrapSquare":
									anchorAttr = anchorChild.Attributes[ "wrapText" ];
									if ( anchorAttr == null )
										continue;

									anchorAttr = document.CreateAttribute( "type" );
									anchorAttr.Value = "square";
									wrap.Attributes.Append( anchorAttr );
									continue;

								case "wrapTight":
									anchorAttr = anchorChild.Attributes[ "wrapText" ];
									if ( anchorAttr == null )
										continue;

									anchorAttr = document.CreateAttribute( "type" );
									anchorAttr.Value = "tight";
									wrap.Attributes.Append( anchorAttr );
									continue;
							}
						}

						sb.AppendFormat( "z-index:{0};", zIndex );
					}

					XmlAttribute attrstyle = document.CreateAttribute("style");
					attrstyle.Value = sb.ToString();
					shapeElement.Attributes.Append( attrstyle );


					node.ParentNode.ReplaceChild( pictElement, node );
				}

				#endregion


				if ( node.LocalName == "sdt" )
				{
					ProcessStructuredDocumentTag( document, node, part, context.XmlParts );
				}

				if ( node.Name == "w:fldChar" && node.Attributes["w:fldCharType"].Value == "begin" )
				{
					context.UpdateFieldText( document, node.ParentNode.ParentNode as XmlElement );
				}

				if ( node.Name == "w:fldSimple" && node.Attributes["w:instr"] != null )
				{
					context.UpdateFieldText( document, node as XmlElement );
				}


				if ( node.LocalName == "altChunk" )
				{
					ExternalContentImporter.InsertExternalContent( node, part );
				}
			}
			#endregion 0

			foreach ( XmlNode child in node.ChildNodes )
			{
				ProcessDocument( document, child, part, footerParts, headerParts, hyperlinkTargets, footnotes, context );
			}
		}

		#region Обработка всяких разных plug-in-ов

		#region SDT
		// Plug-in for SDT element
		private void ProcessStructuredDocumentTag( XmlDocument document, XmlNode node, PackagePart part, ArrayList xmlParts )
		{
			// Fills a bound content control from the custom XML parts, after registering its
			// prefix mappings in the shared namespace manager. A picture control only records its
			// XPath on the blip and returns. Other controls put the bound value into the first w:t
			// of their content, reformatted first when the control is a date, and remove the
			// parent of every later w:t.
			XmlAttribute xpath = (XmlAttribute) node.SelectSingleNode( "w:sdtPr/w:dataBinding/@w:xpath", Context.namespaceManager );
			XmlAttribute storeitemid = (XmlAttribute) node.SelectSingleNode( "w:sdtPr/w:dataBinding/@w:storeItemID", Context.namespaceManager );
			XmlAttribute prefixmappings = (XmlAttribute) node.SelectSingleNode( "w:sdtPr/w:dataBinding/@w:prefixMappings", Context.namespaceManager );
			
			bool multiLine = false;

			if ( node.SelectSingleNode( "w:sdtPr/w:text[@w:multiLine='1']", Context.namespaceManager ) != null )
			{
				multiLine = true;
			}

			#region Если есть префиксы они обрабатываются
			if ( prefixmappings != null )
			{
				try
				{
					string mappings = prefixmappings.Value;
					string prefix, namespaceUri;
					int position, equalSignPos;
					position = mappings.IndexOf( "xmlns:" );

					while ( position != -1 )
					{
						equalSignPos = mappings.IndexOf( "=" );

						prefix = "ns0";
						namespaceUri = "http://schemas.openxmlformats.org/officeDocument/2006/unknown";

						if ( position != -1 && equalSignPos != -1 )
						{
							prefix = mappings.Substring( position + 6, equalSignPos - position - 6 );
						}

						position = mappings.IndexOf( "='" );
						mappings = mappings.Substring( position + 2 );
						namespaceUri = mappings.Substring( 0, mappings.IndexOf( "'" ) );
						namespaceUri.Replace( "'", "" );

						if ( !Context.namespaceManager.HasNamespace( prefix ) )
						{
							Context.namespaceManager.AddNamespace( prefix, namespaceUri );
						}

						if ( mappings == "" )
						{
							break;
						}

						position = mappings.IndexOf( "xmlns:" );
					}
				}
				catch ( ArgumentOutOfRangeException )
				{
				}
			}
	#endregion

			string xpathText = "";

			string storeItemId = "";

			if ( storeitemid != null )
			{
				storeItemId = storeitemid.Value;
			}

			if ( xpath != null )
			{
				#region Содержимое контрола: изображение

				// For a picture control the XPath goes to AddBase64Attribute and nothing else
				// happens here. The drawing branch resolves it when the walk reaches the drawing.
				if ( node.SelectSingleNode( "w:sdtPr/w:picture", Context.namespaceManager ) is XmlElement )
				{
					xpathText = xpath.Value;
					AddBase64Attribute( document, node, part, xpathText, storeItemId );
					return;
				}

	#endregion

				#region Произвольное содержимое

				XmlNode content = node.SelectSingleNode( "w:sdtContent", Context.namespaceManager );
				xpathText = xpath.Value;

				// GetData returns null when no custom XML part matches, and then the control's
				// content is left untouched.
				string boundValue = GetData( document, xpathText, storeItemId, xmlParts, Context.namespaceManager );

				int first = 1;
				// Dates are reformatted with the culture named by w:lid, defaulting to en-US, and
				// with the w:dateFormat pattern, defaulting to the culture's year-month pattern.
				// If parsing or formatting throws FormatException or ArgumentException, the bound
				// text is used unchanged.
				if ( node.SelectSingleNode( "w:sdtPr/w:date", Context.namespaceManager ) is XmlElement && boundValue != null )
				{
					string dateText = boundValue;
					dateText.Replace( "T", " " );
					dateText.Replace( "Z", " " );

					XmlElement dateElement = node.SelectSingleNode( "w:sdtPr/w:date", Context.namespaceManager ) as XmlElement;
					string cultureName = "en-US";
					XmlAttribute lidAttr = dateElement.SelectSingleNode( "w:lid/@w:val", Context.namespaceManager ) as XmlAttribute;
					
					if ( lidAttr != null )
					{
						cultureName = lidAttr.Value;
					} 
					System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo( cultureName, true );

					string format = culture.DateTimeFormat.YearMonthPattern;
					XmlAttribute attrformat = dateElement.SelectSingleNode( "w:dateFormat/@w:val", Context.namespaceManager ) as XmlAttribute;
					
					if ( attrformat != null )
					{
						format = attrformat.Value;
					}

					try
					{
						boundValue = DateTime.Parse( dateText, culture ).ToString( format, culture );
					}
					catch ( System.FormatException )
					{

					}
					catch ( ArgumentException )
					{
					}
				}

				if ( boundValue != null )
				{
					foreach ( XmlElement textElement in content.SelectNodes( "*//w:t", Context.namespaceManager ) )
					{
						if ( first != 1 )
						{
							textElement.ParentNode.ParentNode.RemoveChild( textElement.ParentNode );
						}
						else
						{
							first = 0;
							textElement.RemoveAll();
							textElement.PrependChild( document.CreateTextNode( boundValue ) );
							if ( multiLine ) textElement.SetAttribute( "multiLine", Context.namespaceManager.LookupNamespace( "w" ), "1" );
						}
					}
				}

	#endregion
			}
		}
		#endregion 0

		#region Получение данных по XPath
		/// <summary>
		/// Looks up an XPath in the loaded custom XML parts. It searches first in parts that are
		/// plain documents or whose ItemId contains storeItemId, then in every part. The first
		/// character of XPath is dropped, so /ns0:root/ns0:name is evaluated as ns0:root/ns0:name
		/// from the document node. An element match yields its InnerText and an attribute match its
		/// Value; no match gives null.
		/// </summary>
		public string GetData( XmlDocument document, string XPath, string storeItemId, ArrayList xmlParts, XmlNamespaceManager namespaceManager )
		{
			XmlNode match;

			for ( int i = 0; i < xmlParts.Count; i++ )
			{
				if ((!(xmlParts[i] is ItemIdLoader) || (xmlParts[i] as ItemIdLoader).ItemId.IndexOf(storeItemId) != -1))
				{					
					// The same query runs twice per part, once keeping an element result and once
					// keeping an attribute result.
					match = (xmlParts[i] as XmlDocument).SelectSingleNode( XPath.Substring(1), namespaceManager ) as XmlElement;
					if ( match != null )
					{
						return ( match as XmlElement ).InnerText;
					}
						
					match = (xmlParts[i] as XmlDocument).SelectSingleNode( XPath.Substring(1), namespaceManager ) as XmlAttribute;
					if ( match != null )
					{
						return ( match as XmlAttribute ).Value;
					}
				}
			}
			// The second pass ignores store item ids, so a control whose id matches no loader can
			// still resolve from any part.
			for ( int i = 0; i < xmlParts.Count; i++ )
			{
				match = (xmlParts[i] as XmlDocument).SelectSingleNode( XPath.Substring(1), namespaceManager ) as XmlElement;
				if (match != null)
				{
					return (match as XmlElement).InnerText;
				}

				match = (xmlParts[i] as XmlDocument).SelectSingleNode( XPath.Substring(1), namespaceManager ) as XmlAttribute;
				if (match != null)
				{
					return (match as XmlAttribute).Value;
				}
			}

			return null;
		}

		/// <summary>
		/// Stores the control's XPath, passed as value, on a blip as w:base64Data in the 2003
		/// namespace, for the drawing branch to resolve later.
		/// </summary>
		public void AddBase64Attribute( XmlDocument document, XmlNode node, PackagePart part, string value, string storeItemId )
		{
			// The query begins with //, so it is evaluated from the root of the document that owns
			// node.
			XmlElement blip = (XmlElement) node.SelectSingleNode( "//a:graphic/a:graphicData/pic:pic/pic:blipFill/a:blip", Context.namespaceManager );
			if ( blip != null )
			{
				XmlAttribute dataAttr = document.CreateAttribute("w", "base64Data", "http://schemas.microsoft.com/office/word/2003/wordml");
				dataAttr.Value = value;
				blip.Attributes.Append(dataAttr);
			}
		}
		#endregion 1
	#endregion
	#endregion

		/// <summary>
		/// Conversion state passed between the passes. XmlParts holds the custom XML and other XML
		/// parts used for data binding, and the inherited DocumentProperties holds the core and
		/// custom property values used by DOCPROPERTY fields.
		/// </summary>
		public class ConversionContext : DocumentContextBase
		{
			/// <summary>
			/// Holds plain XmlDocument entries from Load and ItemIdLoader entries added by the
			/// converter; GetData searches them in insertion order.
			/// </summary>
			public ArrayList XmlParts = new ArrayList();

			public ConversionContext( XmlNamespaceManager manager ) : base( manager ) { }
			public ConversionContext() { }

			/// <summary>
			/// Loads a package-level relationship into the context by type, tested in this order:
			/// custom XML, custom properties, any XML-typed part, core properties. It returns 0
			/// when a document was added to XmlParts or no case applied, and 1 for custom
			/// properties or a missing target. The XML-type test dereferences the target part, so
			/// callers must pass only relationships that have one, as the constructor does.
			/// </summary>
			public int Load( PackageRelationship relationship )
			{
				if ( relationship.Type == PackageRelationshipType.WordML.CustomXml )
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					PackagePart targetPart = relationship.GetTargetPart();
					if ( targetPart != null )
					{
						doc.Load( targetPart.GetStream() );
						XmlParts.Add( doc );
						return 0;
					}
					return 1;
				} 
				if ( relationship.Type == PackageRelationshipType.CustomProperties )
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					PackagePart part = relationship.GetTargetPart();
					doc.Load( part.GetStream() );
					// Each property element's name attribute becomes the key, and a key already
					// present keeps its first value. The lock is held for the whole loop and
					// released in finally, even if an element has no name.
					System.Threading.Monitor.Enter( DocumentProperties );
					try
					{
						foreach ( XmlElement child in doc.DocumentElement.ChildNodes )
						{
							if ( !DocumentProperties.Contains( child.Attributes[ "name" ].Value ) )
							{
								DocumentProperties.Add( child.Attributes[ "name" ].Value, child.InnerText );
							}
						}
					}
					finally
					{
						System.Threading.Monitor.Exit( DocumentProperties );
					}
					return 1;
				}
				// Any relationship whose target part has the XML content type is taken here. If a
				// core properties part has that content type, the core branch below is not reached
				// for it.
				if ( relationship.GetTargetPart().Type == ContentType.XML )
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					PackagePart targetPart = relationship.GetTargetPart();
					if ( targetPart != null )
					{
						doc.Load( targetPart.GetStream() );
						XmlParts.Add( doc );
						return 0;
					}
					return 1;
				}
				// Core property children are keyed by local name, such as title or creator, with
				// their text as the values. The document is also kept in XmlParts for data
				// binding.
				if ( relationship.Type == PackageRelationshipType.CoreProperties )
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					PackagePart targetPart = relationship.GetTargetPart();
					if ( targetPart != null )
					{
						doc.Load( targetPart.GetStream() );
						XmlParts.Add( doc );
						foreach( XmlElement child in doc.DocumentElement.ChildNodes)
						{
							if ( !DocumentProperties.Contains( child.LocalName ) )
							{
								DocumentProperties.Add( child.LocalName, child.InnerText );
							}
						}
						return 0;
					}
					return 1;
				}
				return 0;
			}

			#region Процедура обработки полей DOCPROPERTY.
			/// <summary>
			/// Resolves DOCPROPERTY fields. The instruction is built from a w:fldSimple's w:instr
			/// or from the w:r/w:instrText children of the given element, each piece cut at \*
			/// MERGEFORMAT, and then split on spaces, newlines and tabs. The token after
			/// DOCPROPERTY names a property, and a found non-empty value replaces the text of the
			/// first w:r/w:t under the element.
			/// </summary>
			public void UpdateFieldText( XmlDocument document, XmlElement node )
			{
				// When no manager is set, it builds one from the document's name table with the
				// same five prefixes the converter registers.
				if ( namespaceManager == null )
				{
					namespaceManager = new XmlNamespaceManager( document.NameTable );
					namespaceManager.AddNamespace( "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main" );
					namespaceManager.AddNamespace( "wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing" );
					namespaceManager.AddNamespace( "a", "http://schemas.openxmlformats.org/drawingml/2006/main" );
					namespaceManager.AddNamespace( "pic", "http://schemas.openxmlformats.org/drawingml/2006/picture" );
					namespaceManager.AddNamespace( "r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships" );
				}

				string instruction = "";

				if ( node.Name == "w:fldSimple" )
				{
					XmlAttribute attr = (XmlAttribute) node.SelectSingleNode( "@w:instr", namespaceManager );
					if ( attr != null )
					{
						if ( attr.Value.IndexOf( "\\* MERGEFORMAT" ) != -1 )
						{
							instruction += attr.Value.Substring( 0, attr.Value.IndexOf( "\\* MERGEFORMAT" ) );
						}
						else
						{
							instruction += attr.Value;
						}
					}
				}
				else
				{
					XmlNodeList list = node.SelectNodes( "w:r/w:instrText", namespaceManager );
					string tagValue;
					foreach ( XmlElement instrText in list )
					{
						tagValue = instrText.InnerText;
						if ( tagValue.IndexOf( "\\* MERGEFORMAT" ) != -1 )
						{
							instruction += tagValue.Substring( 0, tagValue.IndexOf( "\\* MERGEFORMAT" ) );
						}
						else
						{
							instruction += tagValue;
						}
					}
				}

				// Each split at a space, newline or tab yields one token, so runs of separators
				// produce empty tokens.
				char[] separator = new char[] { ' ', '\n', '\t' };
				string[] parts = instruction.Split( separator );

				for ( int i = 0; i < parts.Length; i++ )
				{
					string data = "";
					switch ( parts[ i ] )
					{
						case "DOCPROPERTY":
							// Empty tokens from repeated separators are skipped. For " DOCPROPERTY
							// Title \* MERGEFORMAT" the instruction becomes " DOCPROPERTY  Title
							// ", which gives the tokens '', DOCPROPERTY, '', Title and ''. At i=1
							// the loop skips to i=2, and Title is then looked up.
							while ( parts[ i + 1 ] == "" )
							{
								i++;
								if ( i == parts.Length ) return;
							}

							if ( i < parts.Length - 1 )
							{
								// i moves past the name when the property exists, so the name is
								// not examined again as a token.
								if ( DocumentProperties[ parts[ i + 1 ] ] != null )
								{
									data = (string) DocumentProperties[ parts[i + 1] ];
									i++;
								}
							}

							// Обработка результатов.
							if ( data != "" && data != null )
							{
								// Only the first w:r/w:t directly under the element is rewritten.
								// For a begin fldChar that element is the paragraph, so its first
								// text run receives the value.
								XmlElement textElement = node.SelectSingleNode( "w:r/w:t", namespaceManager ) as XmlElement;
								if ( textElement != null )
								{
									textElement.RemoveAll();
									textElement.PrependChild( document.CreateTextNode( data ) );
								}
							}
							break;
					}
				}
			}
			#endregion
		}
	}
}
