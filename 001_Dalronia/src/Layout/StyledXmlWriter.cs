/*
 * Writes XML through XmlTextWriter while rewriting attribute values on the way. Bare numbers get a
 * px unit, url() references are resolved through ResourceResolver, images can be inlined as base64
 * data URIs, and list-style attributes are absorbed into list state instead of being written. Each
 * element start clears a per-element record of attribute names, and that record is how a repeated
 * attribute on one element gets dropped. The writer also carries shared conversion state: an
 * element-name stack, a style cache, an attribute map, page size and list counters, which CopyFrom
 * hands from one writer to another. From an element's style it builds additive width and inset
 * expressions.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;

namespace Dalronia.Layout
{
	internal class StyledXmlWriter : XmlTextWriter
	{
		/// <summary>
		/// All constructors set the same starting state: an empty attribute-name record, cleared
		/// list style, list counter 1, an empty Sections list and a fresh FontTable. Only the
		/// Stream-and-Uri overload also sets baseUri, and the StringWriter-only overload creates
		/// its own empty ConversionDocument.
		/// </summary>
		public StyledXmlWriter(String fileName, Dalronia.n0001.ConversionDocument document, ConverterContext context) : base(fileName, null)
		{
			currentDocument = document;
			writtenAttributes = new System.Collections.ArrayList();
			listStyleImage = null;
			listStyleType = null;
			listMarker = null;
			listCounter = 1;
			Sections = new ArrayList();
			fonts = new FontTable();
			this.context = context;
		}

		public StyledXmlWriter(System.IO.Stream stream, Dalronia.n0001.ConversionDocument document, ConverterContext context) : base(stream, null)
		{
			currentDocument = document;
			writtenAttributes = new System.Collections.ArrayList();
			listStyleImage = null;
			listStyleType = null;
			listMarker = null;
			listCounter = 1;
			Sections = new ArrayList();
			fonts = new FontTable();
			this.context = context;
		}

		public StyledXmlWriter(System.IO.Stream stream, Uri uri, Dalronia.n0001.ConversionDocument document, ConverterContext context) : base(stream, null)
		{
			currentDocument = document;
			writtenAttributes = new System.Collections.ArrayList();
			baseUri = uri;
			listStyleImage = null;
			listStyleType = null;
			listMarker = null;
			listCounter = 1;
			Sections = new ArrayList();
			fonts = new FontTable();
			this.context = context;
		}

		public StyledXmlWriter(System.IO.StringWriter writer, Dalronia.n0001.ConversionDocument document, ConverterContext context) : base(writer)
		{
			currentDocument = document;
			writtenAttributes = new System.Collections.ArrayList();
			listStyleImage = null;
			listStyleType = null;
			listMarker = null;
			listCounter = 1;
			Sections = new ArrayList();
			fonts = new FontTable();
			this.context = context;
		}

		public StyledXmlWriter(System.IO.StringWriter writer, ConverterContext context) : base(writer)
		{
			currentDocument = new Dalronia.n0001.ConversionDocument();
			writtenAttributes = new System.Collections.ArrayList();
			listStyleImage = null;
			listStyleType = null;
			listMarker = null;
			listCounter = 1;
			Sections = new ArrayList();
			fonts = new FontTable();
			this.context = context;
		}

		public ConverterContext Context
		{
			get
			{
				return context;
			}
		}

		public String LinkColor
		{
			get
			{
				return linkColor;
			}
			set
			{
				linkColor = value;
			}
		}

		public Uri BaseUri
		{
			get
			{
				return baseUri;
			}
			set
			{
				baseUri = value;
			}
		}

		public int ListCounter
		{
			get
			{
				return listCounter;
			}
			set
			{
				listCounter = value;
			}
		}

		public string ListMarker
		{
			get
			{
				return listMarker;
			}
			set
			{
				listMarker = value;
			}
		}

		public string ListStyleType
		{
			get
			{
				return listStyleType;
			}
			set
			{
				listStyleType = value;
			}
		}

		public string ListStyleImage
		{
			get
			{
				return listStyleImage;
			}
			set
			{
				listStyleImage = value;
			}
		}

		public Dalronia.Css.StyleCache Styles
		{
			get
			{
				return styles;
			}
			set
			{
				// A null assignment is ignored, so styles, which is created at construction, stays
				// non-null through this setter.
				if (value != null)
				{
					styles = value;
				}
			}
		}

		private string StripQuotes(string text)
		{
			// Removes every double quote anywhere in the text, not only at the ends.
			return text.Replace("\"", "");
		}

		/// <summary>
		/// Maps width and height to content-width and content-height, adding px when the value ends
		/// in a digit and has no '*' or '/'. For example '120' becomes '120px', while '50%' or
		/// '2*3' stay as they are. The contentSize flag is not read. The result goes through the
		/// two-argument overload, so the duplicate check still applies.
		/// </summary>
		public void WriteAttributeString(String name, String value, bool contentSize)
		{
			if (name == "width" || name == "content-width")
			{
				if (value.Length > 0 && (value[value.Length-1] >= '0' && value[value.Length-1] <= '9') && value.IndexOf("*") == -1 && value.IndexOf("/") == -1)
				{
					value = value + "px";
				}
				WriteAttributeString("content-width", value);
			}
			else if (name == "height" || name == "content-height")
			{
				if (value.Length > 0 && (value[value.Length-1] >= '0' && value[value.Length-1] <= '9') && value.IndexOf("*") == -1 && value.IndexOf("/") == -1)
				{
					value = value + "px";
				}
				WriteAttributeString("content-height", value);
			}
			else
			{
				WriteAttributeString(name, value);
			}
		}

		/// <summary>
		/// This hides rather than overrides XmlWriter.WriteAttributeString, so only calls made
		/// through a StyledXmlWriter reference get this filtering. A name already written on the
		/// current element is dropped silently. The name is recorded before any branch runs, so
		/// even attributes that are then ignored or absorbed count as written, and HasAttribute
		/// reports them.
		/// </summary>
		public void WriteAttributeString(String name, String value)
		{
			if (writtenAttributes.Contains(name))
			{
				// DuplicateAttribute error. Ignoring attribute;
				return;
			}

			writtenAttributes.Add(name);
			// List-style attributes are never written out; they only update the writer's list
			// state. An empty parsed type or image leaves the earlier value in place.
			if (name == "list-style" || name == "list-style-image" || name == "list-style-type" || name == "list-style-position")
			{
				String image = "";
				String type = "";

				if (name == "list-style")
				{
					// The shorthand is split on spaces. A known marker keyword becomes the type,
					// inside and outside change nothing, and any other token is taken as the
					// image; a later token overwrites an earlier one. For example 'square
					// url(x.png)' gives type 'square' and image 'url(x.png)'.
					String[] parts = new String[3];
					String rest = value;
					rest = rest.Trim();
					int count = 0;
					while (!rest.Equals(""))
					{
						rest = rest + " ";
						int pos = rest.IndexOf(" ");
						parts[count] = rest.Substring(0, pos);
						rest = rest.Remove(0, pos);
						rest = rest.Trim();
						count++;
					}
					for (int i = 0; i < count; i++)
					{
						switch (parts[i].ToLower())
						{
							case "inside":
							case "outside":
								parts[i].ToLower();
								break;
							case "disc":
							case "circle":
							case "square":
							case "decimal":
							case "lower-roman":
							case "upper-roman":
							case "lower-alpha":
							case "upper-alpha":
							case "none":
								type = parts[i].ToLower();
								break;
							default:
								image = parts[i];
								break;
						}
					}
				}

				if (name == "list-style-position")
				{
					value.ToLower();
				}

				if (name == "list-style-type")
				{
					type = value.ToLower();
				}

				if (name == "list-style-image")
				{
					image = value;
				}

				if (type != null && type != "")
				{
					listStyleType = type;
				}

				if (image != null && image != "")
				{
					listStyleImage = image;
				}
			}
			else if (name == "background")
			{
				// Only the first url( ... ) is rewritten: its contents are unquoted, resolved and
				// reinserted at the same position. For example 'red url("a.png") no-repeat' keeps
				// 'red' and 'no-repeat' around url(resolved).
				int start = value.IndexOf("url(");
				if (start != -1)
				{
					int end = value.IndexOf(")", start);
					if (end != -1)
					{
						String url = StripQuotes(value.Substring(start + 4, (end) - (start) - 4));
						value = value.Remove(start, (end) - (start) + 1);
						String resolved = ResourceResolver.n293C(this, (url));
						value = value.Insert(start, "url(" + resolved + ")");
					}
				}
				value = StripQuotes(value);
				base.WriteAttributeString("background", value);
			}
			else if (name == "background-image")
			{
				// 'none' is written as is. Any other value is unwrapped from url( ... ) by
				// dropping the first four characters and the last one, then resolved and wrapped
				// again.
				if (value != "none")
				{
					value = value.Replace("\"", "");
					if (value.StartsWith("url("))
					{
						value = value.Substring(4, value.Length - 5);
					}
					String url = ResourceResolver.n293C(this, (value));
					value = StripQuotes(value);
					base.WriteAttributeString("background-image", "url(" + url + ")");
				}
				else
				{
					base.WriteAttributeString("background-image", "none");
				}
			}
			else if (name == "external-destination")
			{
				value = value.Replace("\"", "");
				if (value.StartsWith("url("))
				{
					value = value.Substring(4, value.Length - 5);
				}
				String url = ResourceResolver.n293C(this, (value));
				value = StripQuotes(value);
				base.WriteAttributeString("external-destination", "url(" + url + ")");
			}
			else if (name == "src")
			{
				value = value.Replace("\"", "");
				if (value.StartsWith("url("))
				{
					value = value.Substring(4, value.Length - 5);
				}
				value = StripQuotes(value);
				String url = ResourceResolver.n293C(this, (value));
				// When config.n2A19 is true, the image is read whole and written as a base64 data
				// URI instead of a url() reference.
				if (config.n2A19 == true)
				{
					String path = url.TrimEnd(null);
					// The format comes from the file extension and defaults to gif. For example
					// 'photo.jpeg' gives 'data:image/jpg;base64,' followed by the encoded bytes.
					String format = "gif";

					if (path.EndsWith(".jpeg") || path.EndsWith(".jpg") || path.EndsWith(".jpe"))
					{
						format = "jpg";
					}
					if (path.EndsWith(".bmp") || path.EndsWith(".rle") || path.EndsWith(".dib"))
					{
						format = "bmp";
					}
					if (path.EndsWith(".png"))
					{
						format = "png";
					}
					if (path.EndsWith(".gif"))
					{
						format = "gif";
					}
					if (path.EndsWith(".tif") || path.EndsWith(".tiff"))
					{
						format = "tif";
					}

					String data = "data:image/" + format + ";base64,";
					System.IO.Stream st;
					Dalronia.Xml.n2A4AAttribute link = new Dalronia.Xml.n2A4AAttribute(null, path);
					// Remote paths are fetched with WebRequest; other paths are opened read-only
					// from disk with shared read access.
					if (link.IsRemote == true)
					{
						Uri uri = new Uri(link.Value, true);
						System.Net.WebRequest wr = System.Net.WebRequest.Create(uri);
						System.Net.WebResponse resp = wr.GetResponse();
						st = resp.GetResponseStream();
					}
					else
					{
						st = new FileStream(link.Value, FileMode.Open, FileAccess.Read, FileShare.Read);
					}
					System.IO.Stream st2 = new MemoryStream();
					byte[] by = new byte[1024];
					int i = 0;
					// Copies the stream into a MemoryStream in 1024-byte chunks until Read returns
					// 0, then encodes all collected bytes at once.
					while ((i = st.Read(by, 0, 1024)) > 0)
					{
						st2.Write(by, 0, i);
					}
					st.Close();
					String encoded = Convert.ToBase64String(((MemoryStream)st2).ToArray());
					data += encoded;

					base.WriteAttributeString("src", data);
				}
				else
				{
					base.WriteAttributeString("src", "url(" + url + ")");
				}
			}
			else if (name == "voice-family")
			{
				value = value.Replace("\"", "");
				if (value.StartsWith("url("))
				{
					value = value.Substring(4, value.Length - 5);
				}
				String url = ResourceResolver.n293C(this, (value));
				value = StripQuotes(value);
				base.WriteAttributeString("voice-family", "url(" + url + ")");
			}
			else if (name == "border-left-width" || name == "border-right-width" || name == "border-top-width" || name == "border-bottom-width" ||
						 name == "font-size" || name == "margin" || name == "margin-left" || name == "margin-right" || name == "margin-top" || name == "margin-bottom" ||
						 name == "padding" || name == "padding-left" || name == "padding-right" || name == "padding-top" || name == "padding-bottom" ||
						 name == "top" || name == "bottom" || name == "left" || name == "right" || name == "width" || name == "height")
			{
				// Unitless numbers get px as above, then commas become dots, so '1,5' ends up as
				// '1.5px'.
				if (value.Length > 0 && (value[value.Length-1] >= '0' && value[value.Length-1] <= '9') && value.IndexOf("*") == -1 && value.IndexOf("/") == -1)
				{
					value = value + "px";
				}
				value = value.Replace(",", ".");
				base.WriteAttributeString(name, value);
			}
			else if (name == "display")
			{
				// Ignore display
			}
			else if (IgnoredAttributes.n292F.Contains(name))
			{
			}
			else
			{
				// Every other attribute is written with all double quotes removed.
				value = StripQuotes(value);
				base.WriteAttributeString(name, value);
			}
		}

		/// <summary>
		/// This also hides the base method. Entering fo:list-block restarts list state at the
		/// constructor defaults. Every element start clears the attribute-name record, so it must
		/// come before that element's attributes.
		/// </summary>
		public void WriteStartElement(String value)
		{
			if (value == "fo:list-block")
			{
				listStyleImage = null;
				listStyleType = null;
				listMarker = null;
				listCounter = 1;
			}
			writtenAttributes.Clear();
			base.WriteStartElement(value);
		}

		/// <summary>
		/// Takes over another writer's state by assignment, so both writers then share the same
		/// writtenAttributes and Sections lists. listStyleImage, fonts, context, isEmbedded and the
		/// element stack keep their own values.
		/// </summary>
		public void CopyFrom(StyledXmlWriter source)
		{
			writtenAttributes = source.writtenAttributes;
			PageNumber = source.PageNumber;
			DocumentId = source.DocumentId;
			baseUri = source.baseUri;
			attributeMap = source.attributeMap;
			linkColor = source.linkColor;
			listMarker = source.listMarker;
			listCounter = source.listCounter;
			listStyleType = source.listStyleType;
			currentDocument = source.Document;
			styles = source.styles;
			PageHeight = source.PageHeight;
			PageWidth = source.PageWidth;
			Title = source.Title;
			Header = source.Header;
			config = source.config;
			Sections = source.Sections;
			config = source.config;
		}

		public void CopyDocumentFrom(StyledXmlWriter source)
		{
			currentDocument = source.currentDocument;
		}

		public bool HasAttribute(String name)
		{
			if (writtenAttributes.Contains(name))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the line of an XmlTextReader, whether used directly or wrapped in an
		/// XmlValidatingReader. A validating reader over any other reader gives 100, and any other
		/// reader gives -1.
		/// </summary>
		public int GetLineNumber(XmlReader reader)
		{
			if (reader is XmlTextReader)
			{
				return (reader as XmlTextReader).LineNumber;
			}
			if (reader is XmlValidatingReader)
			{
				XmlValidatingReader validatingReader = reader as XmlValidatingReader;
				if (validatingReader.Reader is XmlTextReader)
				{
					XmlTextReader xmlTextReader = validatingReader.Reader as XmlTextReader;
					return xmlTextReader.LineNumber;
				}
				return 100;
			}
			return -1;
		}

		/// <summary>
		/// Sets the width and builds the height as text from it, so '210mm' gives PageHeight
		/// '210mm*1.4145' with the default ScaleFactor. Both branches produce the same expression.
		/// </summary>
		public void SetPageSize(string width)
		{
			PageWidth = width;
			string pageFormat = config.n2A18;
			if (pageFormat != null && pageFormat == "A4")
			{
				PageHeight = width + "*" + ScaleFactor;
				return;
			}
			PageHeight = width + "*" + ScaleFactor;
		}

		/// <summary>
		/// Builds a '+'-joined sum of the horizontal lengths for the reader's current element. Each
		/// value is looked up first in the inline style attribute, then through
		/// ResourceResolver.n28C7. Width also falls back to the plain width attribute.
		/// </summary>
		public string BuildWidthExpression(XmlReader reader)
		{
			String result = "";
			String style = reader.GetAttribute("style");
			String width = null;

			width = StyleParser.GetAttribute(style, "width");
			if (width == null)
			{
				width = ResourceResolver.n28C7(reader, this, "width");
			}
			if (width == null)
			{
				width = reader.GetAttribute("width");
			}

			String left = StyleParser.GetAttribute(style, "left");
			if (left == null)
			{
				left = ResourceResolver.n28C7(reader, this, "left");
			}

			String right = StyleParser.GetAttribute(style, "right");
			if (right == null)
			{
				right = ResourceResolver.n28C7(reader, this, "right");
			}

			String marginLeft = StyleParser.GetAttribute(style, "margin-left");
			if (marginLeft == null)
			{
				marginLeft = ResourceResolver.n28C7(reader, this, "margin-left");
			}

			String marginRight = StyleParser.GetAttribute(style, "margin-right");
			if (marginRight == null)
			{
				marginRight = ResourceResolver.n28C7(reader, this, "margin-right");
			}

			// Terms are added in a fixed order. The two ShorthandBox entries come first, each only
			// when it is neither flagged by n28E9 nor relative, followed by width, left, right,
			// margin-left and margin-right. Empty values are skipped, so width '100px' with
			// margin-left '5px' gives '100px + 5px', and nothing found gives ''.
			ArrayList parts = new ArrayList();

			ShorthandBox box = new ShorthandBox(reader, this, style);
			if (box.n28CF() != null && box.n28CF().n28E9 != true && box.n28CF().IsRelative != true)
			{
				parts.Add(box.n28CF().ToString(-1));
			}
			if (box.n28CE() != null && box.n28CE().n28E9 != true && box.n28CE().IsRelative != true)
			{
				parts.Add(box.n28CE().ToString(-1));
			}

			if (width != null && width != "")
			{
				parts.Add(width);
			}
			if (left != null && left != "")
			{
				parts.Add(left);
			}
			if (right != null && right != "")
			{
				parts.Add(right);
			}
			if (marginLeft != null && marginLeft != "")
			{
				parts.Add(marginLeft);
			}
			if (marginRight != null && marginRight != "")
			{
				parts.Add(marginRight);
			}

			for (int i = 0; i < parts.Count; i++)
			{
				if (result == "")
				{
					result = (string)parts[i];
				}
				else
				{
					result = result + " + " + (string)parts[i];
				}
			}

			return result;
		}

		/// <summary>
		/// Uses the same lookup order and joining as BuildWidthExpression, but without width or
		/// ShorthandBox terms; it sums left, right, the margins and the paddings instead. An
		/// element with only padding-left '4px' yields '4px'.
		/// </summary>
		public string BuildInsetExpression(XmlReader reader)
		{
			String result = "";
			String style = reader.GetAttribute("style");
			String left = null;

			left = StyleParser.GetAttribute(style, "left");
			if (left == null)
			{
				left = ResourceResolver.n28C7(reader, this, "left");
			}

			String right = StyleParser.GetAttribute(style, "right");
			if (right == null)
			{
				right = ResourceResolver.n28C7(reader, this, "right");
			}

			String marginLeft = StyleParser.GetAttribute(style, "margin-left");
			if (marginLeft == null)
			{
				marginLeft = ResourceResolver.n28C7(reader, this, "margin-left");
			}

			String marginRight = StyleParser.GetAttribute(style, "margin-right");
			if (marginRight == null)
			{
				marginRight = ResourceResolver.n28C7(reader, this, "margin-right");
			}

			String paddingLeft = StyleParser.GetAttribute(style, "padding-left");
			if (paddingLeft == null)
			{
				paddingLeft = ResourceResolver.n28C7(reader, this, "padding-left");
			}

			String paddingRight = StyleParser.GetAttribute(style, "padding-right");
			if (paddingRight == null)
			{
				paddingRight = ResourceResolver.n28C7(reader, this, "padding-right");
			}


			ArrayList parts = new ArrayList();
			if (left != null && left != "")
			{
				parts.Add(left);
			}
			if (right != null && right != "")
			{
				parts.Add(right);
			}
			if (marginLeft != null && marginLeft != "")
			{
				parts.Add(marginLeft);
			}
			if (marginRight != null && marginRight != "")
			{
				parts.Add(marginRight);
			}
			if (paddingLeft != null && paddingLeft != "")
			{
				parts.Add(paddingLeft);
			}
			if (paddingRight != null && paddingRight != "")
			{
				parts.Add(paddingRight);
			}

			for (int i = 0; i < parts.Count; i++)
			{
				if (result == "")
				{
					result = (string)parts[i];
				}
				else
				{
					result = result + " + " + (string)parts[i];
				}
			}

			return result;
		}

		/// <summary>
		/// Picks the larger of two lengths. A value containing 'auto' yields the other value, or ''
		/// if both contain it. Any px is rewritten to a pt expression before parsing, and the
		/// rewritten text is what is returned, so a chosen '10px' comes back as '10pt*0.7443'.
		/// </summary>
		public String ResolveDimension(String first, String second)
		{
			if (first.IndexOf("auto") != -1 && second.IndexOf("auto") != -1)
			{
				return "";
			}
			else if (first.IndexOf("auto") != -1)
			{
				return second;
			}
			else if (second.IndexOf("auto") != -1)
			{
				return first;
			}

			first = first.Replace("px", "pt*0.7443");
			second = second.Replace("px", "pt*0.7443");

			AutoLengthAttribute firstLength = new AutoLengthAttribute(null, first);
			AutoLengthAttribute secondLength = new AutoLengthAttribute(null, second);

			// A length that parses as auto or relative cannot be compared, so the other one wins;
			// two such lengths give ''.
			bool firstUnusable = false, secondUnusable = false;
			if (firstLength.IsAuto == true || firstLength.IsRelative == true)
			{
				firstUnusable = true;
			}
			if (secondLength.IsAuto == true || secondLength.IsRelative == true)
			{
				secondUnusable = true;
			}

			if (firstUnusable == true)
			{
				if (secondUnusable == true)
				{
					return "";
				}
			}

			if (firstUnusable == true)
			{
				return second;
			}
			else if (secondUnusable == true)
			{
				return first;
			}

			// On equal point values the second length is returned.
			if (firstLength.ToPoints() > secondLength.ToPoints())
			{
				return first;
			}
			else
			{
				return second;
			}
		}

		/// <summary>
		/// Feeds the reader to both the style cache and the attribute map. ResetStyles calls the
		/// matching n2A55 on the same two objects, and GetStyleValue reads back from the map.
		/// </summary>
		public void LoadStyles(XmlReader reader)
		{
			styles.n2A54(reader, true);
			attributeMap.n2A54(reader);
		}

		public void ResetStyles()
		{
			styles.n2A55();
			attributeMap.n2A55();
		}

		public String GetStyleValue(String key)
		{
			return attributeMap.Get(key);
		}

		public Dalronia.AttributeMap GetAttributeMap()
		{
			return attributeMap;
		}

		/// <summary>
		/// Element names form a stack, so PushElement and PopElement should be paired per element.
		/// PopElement on an empty stack does nothing. CurrentElement gives the top name or null,
		/// and ParentElement gives the one below it, or null when there are fewer than two.
		/// </summary>
		public void PushElement(String name)
		{
			elementStack.Add(name);
		}

		public void PopElement()
		{
			if (elementStack.Count > 0)
			{
				elementStack.RemoveAt(elementStack.Count-1);
			}
		}

		public string CurrentElement()
		{
			if (elementStack.Count > 0)
			{
				return ((String)elementStack[elementStack.Count-1]);
			}
			return null;
		}

		public string ParentElement()
		{
			if (elementStack.Count > 1)
			{
				return ((String)elementStack[elementStack.Count - 2]);
			}
			return null;
		}

		public Dalronia.n0001.ConversionDocument Document
		{
			get
			{
				return currentDocument;
			}
		}

		/// <summary>
		/// Static, so every writer shares this one Random instance.
		/// </summary>
		public static Random RandomSource = new Random();
		public ArrayList Sections;
		public FontTable fonts;
		public bool isEmbedded;
		private ConverterContext context;
		private Dalronia.n0001.ConversionDocument currentDocument;
		public string Header = "";
		private System.Uri baseUri;
		private System.Collections.ArrayList elementStack = new System.Collections.ArrayList();
		/// <summary>
		/// Names written on the current element; WriteStartElement clears it, and after CopyFrom it
		/// is shared by reference.
		/// </summary>
		public System.Collections.ArrayList writtenAttributes;
		private string listMarker;
		private string listStyleType;
		private string listStyleImage;
		private int listCounter = 1;
		/// <summary>
		/// Multiplier text that SetPageSize appends to the width to form the height.
		/// </summary>
		protected string ScaleFactor = "1.4145";
		private string linkColor = "blue";
		private Dalronia.AttributeMap attributeMap = new Dalronia.AttributeMap();

		private Dalronia.Css.StyleCache styles = new Dalronia.Css.StyleCache(true);
		public int PageNumber;
		public string DocumentId;

		public Dalronia.PageConfig config = new Dalronia.PageConfig(new Dalronia.Drawing.Document.DocumentModel());
		public string Title = "";
		/// <summary>
		/// Page size defaults are text lengths, and SetPageSize replaces them.
		/// </summary>
		public string PageWidth = "210mm";
		public string PageHeight = "297mm";
	}
}
