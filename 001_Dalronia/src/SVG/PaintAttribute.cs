/*
 * Resolves a fill or stroke paint into one of four states: none, currentColor, a url reference or
 * a color. The keywords currentColor and inherit are replaced by the presentation color value. A
 * null value falls back to the presentation attribute of the same name and then to an initial
 * value. After Parse, at most one of IsNone, IsCurrentColor, IsReference and IsColor is true, and
 * ToString prints the matching text.
 */
namespace Dalronia.SVG
{
using ColorAttribute = Dalronia.Xml.XmlColorAttribute;
	using System;
	using Dalronia.Xml;

	internal class PaintAttribute : XmlAttribute
	{
		private bool	isNone;
		private bool	isDefaulted;
		private bool	isCurrentColor;
		private bool	isUrl;
		private UrlAttribute		uri;
		private bool	isColor;
		private ColorAttribute		color;


		public PaintAttribute(XmlLoader context) : base(context)
		{
		}

		public PaintAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public PaintAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			// Resets every flag so nothing from an earlier parse survives; isNone is then cleared
			// because InitDefaults sets it.
			InitDefaults();
			this.isNone = false;

			if (value != null )
			{
				// Both keywords, with surrounding spaces allowed, resolve through the presentation
				// "color" value, or black when it is empty.
				if (value.Trim() == "currentColor" || value.Trim() == "inherit")
				{
					PresentationAttributeParser parser = (context as SvgElement).GetResult();
					value = parser.Get("color");
					if (value == null || value.Length == 0)
						value = "black";
				}
			}

			// An absent attribute takes its value from the presentation attributes under the same
			// name and is marked not enabled. Only a fallback to the initial value (black for fill,
			// none for stroke) sets IsDefaulted.
			if (value == null)
			{
				this.enabled = false;
				PresentationAttributeParser parser = (context as SvgElement).GetResult();
				value = parser.Get(this.attributeName);
				if (value == null || value.Length == 0)
				{
					value = this.attributeName == "stroke" ? "none" : "black";
					this.isDefaulted = true;
				}
			}

			this.isNone = value.Equals("none");
			if (this.isNone )
				return;

			// Reached only when the looked-up text is itself exactly "currentColor".
			this.isCurrentColor   = value.Equals("currentColor");
			if (this.isCurrentColor)
				return;

			value.Trim();
			// Text beginning with "url(" and longer than four characters is handed whole to
			// UrlAttribute.
			if (value.Length > 4 && value.Substring(0,4).Equals("url("))
			{
				this.isUrl = true;
				uri = new UrlAttribute(this.context,value);
				return;
			}

			this.isColor   = true;
			// Any other text, including unknown names, goes to the color parser.
			color = new ColorAttribute(this.context,value);
			return;
		}

		public bool IsNone {get{return isNone;}}
		/// <summary>
		/// True only when neither the own text nor the presentation attributes gave a value.
		/// </summary>
		public bool IsDefaulted {get{return isDefaulted;}}
		public bool IsCurrentColor {get{return isCurrentColor;}}
		public bool IsReference {get{return isUrl;}}
		public UrlAttribute GetReference()
		{
			return uri;
		}
		public bool IsColor {get{return isColor;}}
		public ColorAttribute GetColor()
		{
			return color;
		}

		protected override void InitDefaults()
		{
			this.isNone = true;
			this.isCurrentColor = false;
			this.isUrl = false;;
			this.isColor = false;
			uri = null;
			color = null;
			this.isDefaulted = false;
		}
		public override string ToString()
		{
			System.String result = "";

			if (this.IsNone)
				return result + "none";

			if (this.IsCurrentColor)
				return result + "currentColor";

			if (this.IsReference)
				return result + this.uri.ToString();
			else
				return result + this.color.ToString();
		}
	}
}
