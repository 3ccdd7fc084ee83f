/*
 * Writes XSL-FO through XmlTextWriter while turning HTML and CSS attribute values into FO form.
 * Lengths get a px unit, URLs are resolved against the base URI, images can be embedded as base64
 * data URLs, and list-style values are kept as writer state instead of being written. Each
 * attribute name is written at most once per element, because WriteStartElement clears the
 * per-element name list. The writer also carries conversion state: stylesheets, an attribute store
 * pushed and popped in pairs, an element-name stack, page size and list settings, which
 * CopyStateFrom hands on to another writer. Helpers build "a + b + c" sum expressions of widths
 * and indents from style and inherited attributes.
 */
namespace Dalronia.HtmlToFo
{
	using System;
	using System.Xml;
	using System.IO;
	using System.Net;
	using System.Collections;

	internal class FoXmlWriter : XmlTextWriter
	{
		private XhtmlConverter converter;
		public bool PendingPageBreak;
		public ArrayList Blocks;
		public PendingElement ResourceCache;
		private Uri baseUri;
		private string listStylePosition;
		private string listStyleType;
		private string listStyleImage;
		/// <summary>
		/// Names already written on the current element, used to drop repeats so the first value
		/// wins; WriteStartElement clears it, so attributes must follow their start element.
		/// </summary>
		public ArrayList WrittenAttributes;
		public int PageNumber;
		public string Anchor;
		private Dalronia.Core.ProgressTracker conversionContext;
		private string linkColor = "blue";
		private int listLevel = 1;
		public XhtmlConfig config = new XhtmlConfig(new Dalronia.Drawing.Document.PageSetup());
		public string Title = "";
		public string PageWidth = "210mm";
		public string PageHeight = "297mm";
		public string Caption = "";
		private Dalronia.Css.CssClassCollection stylesheets = new Dalronia.Css.CssClassCollection(true);
		/// <summary>
		/// Gets one Push per LoadStylesheets and one Pop per ResetState, so those two calls must
		/// stay paired.
		/// </summary>
		private AttributeStore attributeStore = new AttributeStore();
		/// <summary>
		/// Stack of element names kept by PushElement and PopElement and read by CurrentElement and
		/// ParentElement.
		/// </summary>
		private ArrayList elementStack = new ArrayList();
		/// <summary>
		/// Kept as text because SetPageSize appends it to the width string as a multiplier instead
		/// of computing a number.
		/// </summary>
		protected string HeightScale = "1.4145";
		public static Random RandomSource = new Random();

		#region constructors
		public FoXmlWriter(string fileName, Dalronia.Core.ProgressTracker context, XhtmlConverter converter)
			:
			base(fileName, null)
		{
			conversionContext = context;
			WrittenAttributes = new ArrayList();
			listStyleImage = null;
			listStyleType = null;
			listStylePosition = null;
			listLevel = 1;
			Blocks = new ArrayList();
			ResourceCache = new PendingElement();
			this.converter = converter;
		}

		public FoXmlWriter(Stream output, Dalronia.Core.ProgressTracker context, XhtmlConverter converter)
			:
			base(output, null)
		{
			conversionContext = context;
			WrittenAttributes = new ArrayList();
			listStyleImage = null;
			listStyleType = null;
			listStylePosition = null;
			listLevel = 1;
			Blocks = new ArrayList();
			ResourceCache = new PendingElement();
			this.converter = converter;
		}

		/// <summary>
		/// The only constructor that takes a base URI; the others leave it null until BaseUri or
		/// CopyStateFrom sets it.
		/// </summary>
		public FoXmlWriter(Stream output, Uri baseUri, Dalronia.Core.ProgressTracker context, XhtmlConverter converter)
			:
			base(output, null)
		{
			conversionContext = context;
			WrittenAttributes = new ArrayList();
			this.baseUri = baseUri;
			listStyleImage = null;
			listStyleType = null;
			listStylePosition = null;
			listLevel = 1;
			Blocks = new ArrayList();
			ResourceCache = new PendingElement();
			this.converter = converter;
		}

		public FoXmlWriter(StringWriter output, Dalronia.Core.ProgressTracker context, XhtmlConverter converter)
			:
			base(output)
		{
			conversionContext = context;
			WrittenAttributes = new ArrayList();
			listStyleImage = null;
			listStyleType = null;
			listStylePosition = null;
			listLevel = 1;
			Blocks = new ArrayList();
			ResourceCache = new PendingElement();
			this.converter = converter;
		}

		/// <summary>
		/// With no tracker passed in, a new ProgressTracker is created so ConversionContext is
		/// never null after this constructor.
		/// </summary>
		public FoXmlWriter(StringWriter output, XhtmlConverter converter)
			:
			base(output)
		{
			conversionContext = new Dalronia.Core.ProgressTracker();
			WrittenAttributes = new ArrayList();
			listStyleImage = null;
			listStyleType = null;
			listStylePosition = null;
			listLevel = 1;
			Blocks = new ArrayList();
			ResourceCache = new PendingElement();
			this.converter = converter;
		}
		#endregion

		public XhtmlConverter RenderContext
		{
			get
			{
				return converter;
			}
		}

		private string StripQuotes(string value)
		{
			return value.Replace("\"", "");
		}

		/// <summary>
		/// Maps width and height to the FO content-width and content-height names and then goes
		/// through the deduplicating overload, so any other name just passes through.
		/// </summary>
		public void WriteAttributeString(string name, string value, bool flag)
		{
			if (name == "width" || name == "content-width")
			{
				// A bare number gets a px unit: "120" becomes "120px", while "50%", "10*2" and
				// "3/4" stay as they are because they end in a non-digit or hold an operator.
				if (value.Length > 0 && value[value.Length - 1] >= '0' && value[value.Length - 1] <= '9' && value.IndexOf("*") == -1 && value.IndexOf("/") == -1)
					value += "px";
				WriteAttributeString("content-width", value);
				return;
			}
			if (name == "height" || name == "content-height")
			{
				if (value.Length > 0 && value[value.Length - 1] >= '0' && value[value.Length - 1] <= '9' && value.IndexOf("*") == -1 && value.IndexOf("/") == -1)
					value += "px";
				WriteAttributeString("content-height", value);
				return;
			}
			WriteAttributeString(name, value);
		}

		public new void WriteAttributeString(string name, string value)
		{
			// The name is recorded before its value is checked, so even a name that ends up
			// skipped, such as display, blocks later writes of that name on the same element.
			if (WrittenAttributes.Contains(name))
				return;
			WrittenAttributes.Add(name);

			// List-style values are never written; they only update the ListStyleType and
			// ListStyleImage state that later list items read.
			if (name == "list-style" || name == "list-style-image" || name == "list-style-type" || name == "list-style-position")
			{
				string image = "";
				string type = "";
				if (name == "list-style")
				{
					// Splits the shorthand on spaces, trimming after each cut so runs of spaces
					// make no empty tokens; the trailing space added in the loop makes sure the
					// last token ends.
					string[] tokens = new string[3];
					string rest = value.Trim();
					int count = 0;
					while (!rest.Equals(""))
					{
						rest += " ";
						int pos = rest.IndexOf(" ");
						tokens[count] = rest.Substring(0, pos);
						rest = rest.Remove(0, pos);
						rest = rest.Trim();
						count++;
					}
					// Position keywords are skipped, known marker names become the type in lower
					// case, and any other token is taken as the image; for "square inside
					// url(a.png)" that gives type "square" and image "url(a.png)".
					for (int i = 0; i < count; i++)
					{
						switch (tokens[i].ToLower())
						{
							case "inside":
							case "outside":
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
								type = tokens[i].ToLower();
								break;
							default:
								image = tokens[i];
								break;
						}
					}
				}
				if (name == "list-style-type")
					type = value.ToLower();
				if (name == "list-style-image")
					image = value;
				// Only non-empty results overwrite the stored state, so a shorthand with no type
				// keeps the type that was set before.
				if (type != null && type != "")
					listStyleType = type;
				if (image != null && image != "")
					listStyleImage = image;
				return;
			}

			// Only the first url(...) token is handled: the whole token, wrapper included, goes to
			// ResolveUrl and is put back at the same place as url(resolved); quotes are then
			// stripped from the whole value.
			if (name == "background")
			{
				int start = value.IndexOf("url(");
				if (start != -1)
				{
					int end = value.IndexOf(")", start);
					if (end != -1)
					{
						string url = value.Substring(start, end - start + 1);
						value = value.Remove(start, end - start + 1);
						string resolved = HtmlElementHelpers.ResolveUrl(this, url);
						value = value.Insert(start, "url(" + resolved + ")");
					}
				}
				value = StripQuotes(value);
				base.WriteAttributeString("background", value);
				return;
			}
			// The value none is written as it is; anything else is unquoted, unwrapped and written
			// as url(resolved).
			if (name == "background-image")
			{
				if (value != "none")
				{
					value = value.Replace("\"", "");
					if (value.StartsWith("url("))
						value = value.Substring(4, value.Length - 5);
					string resolved = HtmlElementHelpers.ResolveUrl(this, value);
					base.WriteAttributeString("background-image", "url(" + resolved + ")");
					return;
				}
				base.WriteAttributeString("background-image", "none");
				return;
			}
			if (name == "external-destination")
			{
				value = value.Replace("\"", "");
				if (value.StartsWith("url("))
					value = value.Substring(4, value.Length - 5);
				string resolved = HtmlElementHelpers.ResolveUrl(this, value);
				base.WriteAttributeString("external-destination", "url(" + resolved + ")");
				return;
			}
			if (name == "src")
			{
				value = value.Replace("\"", "");
				if (value.StartsWith("url("))
					value = value.Substring(4, value.Length - 5);
				value = StripQuotes(value);
				string resolved = HtmlElementHelpers.ResolveUrl(this, value);
				// When external links are allowed, the image bytes are read and written inline as
				// a data URL; otherwise only the resolved url(...) is written.
				if (config.AllowExternalLinks)
				{
					string imagePath = resolved.TrimEnd();
					// The MIME subtype comes from the file extension alone and defaults to gif
					// when no extension matches; ".jpe" and ".jpg" both give jpg.
					string imageType = "gif";
					if (imagePath.EndsWith(".jpeg") || imagePath.EndsWith(".jpg") || imagePath.EndsWith(".jpe"))
						imageType = "jpg";
					if (imagePath.EndsWith(".bmp") || imagePath.EndsWith(".rle") || imagePath.EndsWith(".dib"))
						imageType = "bmp";
					if (imagePath.EndsWith(".png"))
						imageType = "png";
					if (imagePath.EndsWith(".gif"))
						imageType = "gif";
					if (imagePath.EndsWith(".tif") || imagePath.EndsWith(".tiff"))
						imageType = "tif";
					string dataUrl = "data:image/" + imageType + ";base64,";
					Stream imageStream;
					Dalronia.Xml.UrlAttribute source = new Dalronia.Xml.UrlAttribute((Dalronia.Xml.XmlLoader)null, imagePath);
					// Remote sources are fetched with WebRequest and local ones are opened
					// read-only; network or file errors are not caught here and reach the caller.
					if (source.IsRemote)
					{
						Uri imageUri = new Uri(source.Value, true);
						WebRequest request = WebRequest.Create(imageUri);
						WebResponse response = request.GetResponse();
						imageStream = response.GetResponseStream();
					}
					else
					{
						imageStream = new FileStream(source.Value, FileMode.Open, FileAccess.Read, FileShare.Read);
					}
					MemoryStream buffer = new MemoryStream();
					// The using block disposes the source stream after it has been copied into
					// memory in 1024-byte chunks, and the buffer is then base64-encoded in one
					// step.
					using (imageStream)
					{
						byte[] chunk = new byte[1024];
						int read = 0;
						while ((read = imageStream.Read(chunk, 0, 1024)) > 0)
							buffer.Write(chunk, 0, read);
					}
					dataUrl += Convert.ToBase64String(buffer.ToArray());
					base.WriteAttributeString("src", dataUrl);
					return;
				}
				base.WriteAttributeString("src", "url(" + resolved + ")");
				return;
			}
			if (name == "voice-family")
			{
				value = value.Replace("\"", "");
				if (value.StartsWith("url("))
					value = value.Substring(4, value.Length - 5);
				string resolved = HtmlElementHelpers.ResolveUrl(this, value);
				base.WriteAttributeString("voice-family", "url(" + resolved + ")");
				return;
			}
			// Box and font lengths get the same bare-number px rule as above, and decimal commas
			// become dots, so "1,5" becomes "1.5px".
			if (name == "border-left-width" || name == "border-right-width" || name == "border-top-width" || name == "border-bottom-width" ||
				name == "font-size" || name == "margin" || name == "margin-left" || name == "margin-right" || name == "margin-top" || name == "margin-bottom" ||
				name == "padding" || name == "padding-left" || name == "padding-right" || name == "padding-top" || name == "padding-bottom" ||
				name == "top" || name == "bottom" || name == "left" || name == "right" || name == "width" || name == "height")
			{
				if (value.Length > 0 && value[value.Length - 1] >= '0' && value[value.Length - 1] <= '9' && value.IndexOf("*") == -1 && value.IndexOf("/") == -1)
					value += "px";
				value = value.Replace(",", ".");
				base.WriteAttributeString(name, value);
				return;
			}
			// display is never written out, and neither is any name in
			// XhtmlBootstrap.SkippedAttributes.
			if (name == "display")
				return;
			if (XhtmlBootstrap.SkippedAttributes.Contains(name))
				return;
			value = StripQuotes(value);
			base.WriteAttributeString(name, value);
		}

		/// <summary>
		/// Opening a list block resets list style and level so settings from an earlier list do not
		/// carry over, and clearing the written names starts deduplication fresh for the new
		/// element.
		/// </summary>
		public new void WriteStartElement(string name)
		{
			if (name == "fo:list-block")
			{
				listStyleImage = null;
				listStyleType = null;
				listStylePosition = null;
				listLevel = 1;
			}
			WrittenAttributes.Clear();
			base.WriteStartElement(name);
		}

		/// <summary>
		/// Assigns references, so both writers share the same WrittenAttributes list, attribute
		/// store, stylesheets, config and Blocks, and later changes through one writer show in the
		/// other.
		/// </summary>
		public void CopyStateFrom(FoXmlWriter other)
		{
			WrittenAttributes = other.WrittenAttributes;
			PageNumber = other.PageNumber;
			Anchor = other.Anchor;
			baseUri = other.baseUri;
			attributeStore = other.attributeStore;
			linkColor = other.linkColor;
			listStylePosition = other.listStylePosition;
			listLevel = other.listLevel;
			listStyleType = other.listStyleType;
			conversionContext = other.ConversionContext;
			stylesheets = other.stylesheets;
			PageHeight = other.PageHeight;
			PageWidth = other.PageWidth;
			Title = other.Title;
			Caption = other.Caption;
			config = other.config;
			Blocks = other.Blocks;
		}

		public void CopyContextFrom(FoXmlWriter other)
		{
			conversionContext = other.conversionContext;
		}

		public string LinkColor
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

		public int ListLevel
		{
			get
			{
				return listLevel;
			}
			set
			{
				listLevel = value;
			}
		}

		public string ListStylePosition
		{
			get
			{
				return listStylePosition;
			}
			set
			{
				listStylePosition = value;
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

		public Dalronia.Css.CssClassCollection Stylesheets
		{
			get
			{
				return stylesheets;
			}
			set
			{
				if (value != null)
					stylesheets = value;
			}
		}

		public bool HasAttribute(string name)
		{
			if (WrittenAttributes.Contains(name))
				return true;
			return false;
		}

		/// <summary>
		/// Gets a line number for messages, looking through an XmlValidatingReader to its inner
		/// XmlTextReader; any other reader type gives -1.
		/// </summary>
		public int GetLineNumber(XmlReader reader)
		{
			if (reader is XmlTextReader)
				return (reader as XmlTextReader).LineNumber;
			if (reader is XmlValidatingReader)
			{
				XmlValidatingReader validatingReader = reader as XmlValidatingReader;
				if (validatingReader.Reader is XmlTextReader)
					return (validatingReader.Reader as XmlTextReader).LineNumber;
				return 100;
			}
			return -1;
		}

		/// <summary>
		/// Height stays an expression string: SetPageSize("180mm") sets PageHeight to
		/// "180mm*1.4145".
		/// </summary>
		public void SetPageSize(string width)
		{
			PageWidth = width;
			PageHeight = width + "*" + HeightScale;
		}

		/// <summary>
		/// Sums borders, width, offsets and horizontal margins into one expression, left for the FO
		/// processor to evaluate.
		/// </summary>
		public string GetBlockWidthExpression(XmlReader reader)
		{
			string expression = "";
			string style = reader.GetAttribute("style");
			string width = null;
			string left = null;
			string right = null;
			string marginLeft = null;
			string marginRight = null;

			// Each value is looked up first in the inline style, then through
			// HtmlElementHelpers.GetAttributeValue; width also falls back to the plain HTML width
			// attribute.
			width = StyleAttribute.GetAttribute(style, "width");
			if (width == null)
				width = HtmlElementHelpers.GetAttributeValue(reader, this, "width");
			if (width == null)
				width = reader.GetAttribute("width");
			left = StyleAttribute.GetAttribute(style, "left");
			if (left == null)
				left = HtmlElementHelpers.GetAttributeValue(reader, this, "left");
			right = StyleAttribute.GetAttribute(style, "right");
			if (right == null)
				right = HtmlElementHelpers.GetAttributeValue(reader, this, "right");
			marginLeft = StyleAttribute.GetAttribute(style, "margin-left");
			if (marginLeft == null)
				marginLeft = HtmlElementHelpers.GetAttributeValue(reader, this, "margin-left");
			marginRight = StyleAttribute.GetAttribute(style, "margin-right");
			if (marginRight == null)
				marginRight = HtmlElementHelpers.GetAttributeValue(reader, this, "margin-right");

			ArrayList parts = new ArrayList();
			// A border width is added only when it is set, not none and not relative, and it is
			// formatted by ToString(-1).
			BorderProperties borders = new BorderProperties(reader, this, style);
			if (borders.GetRightWidth() != null && !borders.GetRightWidth().IsNone && !borders.GetRightWidth().IsRelative)
				parts.Add(borders.GetRightWidth().ToString(-1));
			if (borders.GetLeftWidth() != null && !borders.GetLeftWidth().IsNone && !borders.GetLeftWidth().IsRelative)
				parts.Add(borders.GetLeftWidth().ToString(-1));
			if (width != null && width != "")
				parts.Add(width);
			if (left != null && left != "")
				parts.Add(left);
			if (right != null && right != "")
				parts.Add(right);
			if (marginLeft != null && marginLeft != "")
				parts.Add(marginLeft);
			if (marginRight != null && marginRight != "")
				parts.Add(marginRight);

			// Joins the collected parts with " + ": width "100px" and margin-left "5px" with no
			// borders give "100px + 5px", and no parts give an empty string.
			for (int i = 0; i < parts.Count; i++)
			{
				if (expression == "")
					expression = parts[i] as string;
				else
					expression = expression + " + " + (parts[i] as string);
			}
			return expression;
		}

		/// <summary>
		/// Follows the same lookup and join as GetBlockWidthExpression but adds paddings instead of
		/// borders and width, so it gives only the horizontal offsets.
		/// </summary>
		public string GetIndentExpression(XmlReader reader)
		{
			string expression = "";
			string style = reader.GetAttribute("style");
			string left = null;
			string right = null;
			string marginLeft = null;
			string marginRight = null;
			string paddingLeft = null;
			string paddingRight = null;

			left = StyleAttribute.GetAttribute(style, "left");
			if (left == null)
				left = HtmlElementHelpers.GetAttributeValue(reader, this, "left");
			right = StyleAttribute.GetAttribute(style, "right");
			if (right == null)
				right = HtmlElementHelpers.GetAttributeValue(reader, this, "right");
			marginLeft = StyleAttribute.GetAttribute(style, "margin-left");
			if (marginLeft == null)
				marginLeft = HtmlElementHelpers.GetAttributeValue(reader, this, "margin-left");
			marginRight = StyleAttribute.GetAttribute(style, "margin-right");
			if (marginRight == null)
				marginRight = HtmlElementHelpers.GetAttributeValue(reader, this, "margin-right");
			paddingLeft = StyleAttribute.GetAttribute(style, "padding-left");
			if (paddingLeft == null)
				paddingLeft = HtmlElementHelpers.GetAttributeValue(reader, this, "padding-left");
			paddingRight = StyleAttribute.GetAttribute(style, "padding-right");
			if (paddingRight == null)
				paddingRight = HtmlElementHelpers.GetAttributeValue(reader, this, "padding-right");

			ArrayList parts = new ArrayList();
			if (left != null && left != "")
				parts.Add(left);
			if (right != null && right != "")
				parts.Add(right);
			if (marginLeft != null && marginLeft != "")
				parts.Add(marginLeft);
			if (marginRight != null && marginRight != "")
				parts.Add(marginRight);
			if (paddingLeft != null && paddingLeft != "")
				parts.Add(paddingLeft);
			if (paddingRight != null && paddingRight != "")
				parts.Add(paddingRight);

			for (int i = 0; i < parts.Count; i++)
			{
				if (expression == "")
					expression = parts[i] as string;
				else
					expression = expression + " + " + (parts[i] as string);
			}
			return expression;
		}

		/// <summary>
		/// Returns the value that converts to more points, not the smaller one; a value containing
		/// auto or using relative units is treated as unknown, so the other value wins, and when
		/// both are unknown the result is empty.
		/// </summary>
		public string GetMinimumLength(string first, string second)
		{
			if (first.IndexOf("auto") != -1 && second.IndexOf("auto") != -1)
				return "";
			if (first.IndexOf("auto") != -1)
				return second;
			if (second.IndexOf("auto") != -1)
				return first;
			// The px rewrite is made before parsing, so a returned value that had px comes back in
			// its rewritten pt form, not as the caller passed it.
			first = first.Replace("px", "pt*0.7443");
			second = second.Replace("px", "pt*0.7443");
			AutoValueAttribute firstValue = new AutoValueAttribute((Dalronia.Xml.XmlLoader)null, first);
			AutoValueAttribute secondValue = new AutoValueAttribute((Dalronia.Xml.XmlLoader)null, second);
			bool firstUnknown = false;
			bool secondUnknown = false;
			if (firstValue.IsAuto || firstValue.HasRelativeUnits)
				firstUnknown = true;
			if (secondValue.IsAuto || secondValue.HasRelativeUnits)
				secondUnknown = true;
			if (firstUnknown && secondUnknown)
				return "";
			if (firstUnknown)
				return second;
			if (secondUnknown)
				return first;
			// On a tie the second value is returned.
			if (firstValue.ToPoints() > secondValue.ToPoints())
				return first;
			return second;
		}

		/// <summary>
		/// Loads style rules from the reader and pushes its attributes; ResetState undoes both and
		/// must be called once for each call here.
		/// </summary>
		public void LoadStylesheets(XmlReader reader)
		{
			stylesheets.Load(reader, true);
			attributeStore.Push(reader);
		}

		public void ResetState()
		{
			stylesheets.ResetSelectors();
			attributeStore.Pop();
		}

		public string GetStoredAttribute(string name)
		{
			return attributeStore.Get(name);
		}

		public AttributeStore GetAttributeStore()
		{
			return attributeStore;
		}

		public void PushElement(string name)
		{
			elementStack.Add(name);
		}

		/// <summary>
		/// Popping an empty stack does nothing, so extra pops do not throw.
		/// </summary>
		public void PopElement()
		{
			if (elementStack.Count > 0)
				elementStack.RemoveAt(elementStack.Count - 1);
		}

		public string CurrentElement()
		{
			if (elementStack.Count > 0)
				return elementStack[elementStack.Count - 1] as string;
			return null;
		}

		/// <summary>
		/// Returns null unless at least two names are on the stack.
		/// </summary>
		public string ParentElement()
		{
			if (elementStack.Count > 1)
				return elementStack[elementStack.Count - 2] as string;
			return null;
		}

		public Dalronia.Core.ProgressTracker ConversionContext
		{
			get
			{
				return conversionContext;
			}
		}
	}
}
