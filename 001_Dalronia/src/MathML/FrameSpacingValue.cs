/*
 * Parses frame spacing as one or two lengths split at the first space; the defaults are 0.5ex on
 * the right and 0.4em on the left.
 */
using System;
using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class FrameSpacingValue:Dalronia.Xml.XmlAttribute
	{
		private Length2 rightSpace;
		private Length2 leftSpace;

		public FrameSpacingValue(MathMlParser context):base(context)
		{
		}

		public FrameSpacingValue(MathMlParser context,string value):base(context,value)
		{
		}

		protected override void Parse(string value)
		{
			value=value.Trim();
			int i=value.IndexOf(" ");
			
			// With a single length, unit type 2 stores it as the left space and any other unit as
			// the right space; the other side keeps its previous value.
			if(i==-1)
			{
				Length2 length = new Length2(context as MathMlParser, value);
				if(length.UnitType==2)
				{
					this.leftSpace=length;
				}
				else
				{
					this.rightSpace=length;
				}
			}
			else
			{
                // For "1em 2ex", the first length, 1em, becomes leftSpace and the rest, 2ex,
                // becomes rightSpace.
                string first = value.Substring(0, i);
				value=value.Remove(0,i+1);

				rightSpace = new Length2(context as MathMlParser,value);
				leftSpace = new Length2(context as MathMlParser,first);
			}
		}

		public Length2 RightSpace
		{
			get
			{
				return rightSpace;
			}
			set
			{
				rightSpace=value;
			}
		}

		public Length2 LeftSpace
		{
			get
			{
				return leftSpace;
			}
			set
			{
				leftSpace=value;
			}
		}

		protected override void InitDefaults()
		{
			rightSpace=new Length2(context as MathMlParser,"0.5ex");
			leftSpace=new Length2(context as MathMlParser,"0.4em");
		}
	}
}
