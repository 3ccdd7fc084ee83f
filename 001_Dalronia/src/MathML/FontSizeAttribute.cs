/*
 * Reads a font size that is either one of nine size keywords or a length, recording a matched
 * keyword in its own flag and leaving lengths to the base length parser. Keywords are checked in a
 * fixed order, and parsing stops at the first match, leaving the flags after it untouched.
 * ToString reports the first flag that is set, or the base text when none is.
 */
using System;
using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class FontSizeAttribute:Dalronia.Xml.LengthAttribute
	{
		private bool xxSmall;
		private bool xSmall;
		private bool small;
		private bool medium;
		private bool large; 
		private bool xLarge;
		private bool xxLarge;
		private bool larger;
		private bool smaller;
		private bool isExplicit;

		public FontSizeAttribute(MathMlParser context) : base(context)
		{
		}

		public FontSizeAttribute(MathMlParser context, string value) : base(context,value)
		{
		}

		public FontSizeAttribute(Dalronia.Xml.XmlLoader context, string value, string name) : base(context,value, name)
		{
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				// With no value and no attribute name there is nothing to look up, so the defaults
				// apply, and they mark the size as medium.
				if(attributeName==null || attributeName.Length==0)
				{
					InitDefaults();
					return ;
				}

				//try to get the defaul value
				Dalronia.Xml.ScopedAttributeStack stack = context.GetResult();
				// Otherwise the name is looked up in the parser's scoped attribute stack. An
				// inherited value found there turns enabled off; when none is found, the text "8"
				// is parsed as a length instead.
				value = stack.Get(attributeName);
				if(value!=null)
				{
					this.enabled = false ;
				}
				else
				{
					value="8";
				}
			}

			xxSmall=value.Equals("xx-small");
			if(xxSmall)
			{
				return ;
			}

			xSmall=value.Equals("x-small");
			if(xSmall)
			{
				return ;
			}

			small=value.Equals("small");
			if(small)
			{
				return ;
			}

			medium=value.Equals("medium");
			if(medium)
			{
				return ;
			}

			large=value.Equals("large");
			if(large)
			{
				return ;
			}

			xLarge=value.Equals("x-large");
			if(xLarge)
			{
				return ;
			}

			xxLarge=value.Equals("xx-large");
			if(xxLarge)
			{
				return ;
			}

			larger=value.Equals("larger");
			if(larger)
			{
				return ;
			}

			smaller=value.Equals("smaller");
			if(smaller)
			{
				return ;
			}

			// No keyword matched, so the text is parsed as a length by the base class.
			base.Parse(value);
		}
		
		/// <summary>
		/// Stores a number with unit code 7 without going through Parse, so the keyword flags keep
		/// whatever they held.
		/// </summary>
		public void SetValue(double size)
		{
			NumericValue=size;
			Unit=7;
		}

		public bool XxSmall
		{
			get
			{
				return xxSmall;
			}
		}

		public bool XSmall
		{
			get
			{
				return xSmall;
			}
		}

		public bool Small
		{
			get
			{
				return small;
			}
		}

		public bool Medium
		{
			get
			{
				return medium;
			}
		}

		public bool Large
		{
			get
			{
				return large;
			}
		}
		
		public bool XLarge
		{
			get
			{
				return xLarge;
			}
		}

		public bool XxLarge
		{
			get
			{
				return xxLarge;
			}
		}

		public bool Larger
		{
			get
			{
				return larger;
			}
		}
		
		public bool Smaller
		{
			get
			{
				return smaller;
			}
		}

		public bool Explicit
		{
			get
			{
				return isExplicit;
			}
			set
			{
				isExplicit=value;
			}
		}
		
		protected override void InitDefaults()
		{
			xxSmall=false;
			xSmall=false;
			small=false;
			medium=true;
			large=false; 
			xLarge=false;
			xxLarge=false;
			larger=false;
			smaller=false;
			isExplicit=false;
		}

		public override System.String ToString()
		{
			string ret="";
			ret+="\n      fontSize: ";

			if(XxSmall)
				return ret+"xx-small";
			if(XSmall)
				return ret+"x-small";
			if(Small)
				return ret+"small";
			if(Medium)
				return ret+"medium";
			if(Large)
				return ret+"large";
			if(XLarge)
				return ret+"x-large";
			if(XxLarge)
				return ret+"xx-large";
			if(Larger)
				return ret+"larger";
			if(Smaller)
				return ret+"smaller";

			return ret+base.ToString();
		}
	}
}
