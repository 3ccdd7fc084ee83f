/*
 * Holds an empty FallbackAttributeParser and ViewPrintAttribute, a value carrying two flags, view
 * and print, both true by default. Parse reads either keyed parts such as "view:false;print:true"
 * or a single true or false that sets both flags. The result takes no part in length arithmetic:
 * its IAttributeValue members return NaN lengths and type -10, and Resolve returns the value
 * itself.
 */
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IResolveContext = Dalronia.Xml.IContext;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Xml.Schema;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class FallbackAttributeParser
	{
	}

	class ViewPrintAttribute : IAttributeValue
	{
		private bool view = true;
		private bool print = true;

		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			ViewPrintAttribute x = new ViewPrintAttribute();

			// For "view:false;print:true", "view:" is at 0 and the next ';' is at 10, so the
			// substring starts at 5 with length 5 and gives "false". With no ';' after it, a part
			// runs to the end of the value, so the print part gives "true".
			int index = value.IndexOf("view:");
			string viewValue = null;
			if (index != -1)
			{
				int end = value.IndexOf(';', index);
				if (end == -1)
				{
					end = value.Length;
				}
				viewValue = value.Substring(index + 5, end - index - 5);
				switch (viewValue)
				{
					case "true":
						x.view = true;
						break;
					case "false":
						x.view = false;
						break;
					// An unknown flag text warns with the whole value but leaves the default true
					// in place, and the method still returns the object.
					default:
						factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
						break;
				}
			}

			index = value.IndexOf("print:");
			string printValue = null;
			if (index != -1)
			{
				int end = value.IndexOf(';', index);
				if (end == -1)
				{
					end = value.Length;
				}
				printValue = value.Substring(index + 6, end - index - 6);
				switch (printValue)
				{
					case "true":
						x.print = true;
						break;
					case "false":
						x.print = false;
						break;
					default:
						factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
						break;
				}
			}

			// Only when neither key was found is the whole value read as one flag for both; an
			// unknown text then keeps both flags true.
			if (viewValue == null && printValue == null)
			{
				switch (value)
				{
					case "true":
						x.view = x.print = true;
						break;
					case "false":
						x.view = x.print = false;
						break;
					default:
						factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
						break;
				}
			}

			return x;
		}

		#region Runtime

		public bool View
		{
			get
			{
				return view;
			}
		}

		public bool Print
		{
			get
			{
				return print;
			}
		}
		#endregion

		#region Interface implementation
		LengthValue IAttributeValue.ToLength(IResolveContext context, double reference)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		LengthValue IAttributeValue.ToLength(IResolveContext context, AttributeName reference)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		LengthValue IAttributeValue.ToLength(IResolveContext context, AttributeName reference, AttributeName name)
		{
			return new LengthValue(Double.NaN, LengthValue.LengthUnit.None);
		}

		double IAttributeValue.GetAbsolute(IResolveContext context, AttributeName reference)
		{
			return Double.NaN;
		}

		int IAttributeValue.Type
		{
			get
			{
				return -10;
			}
		}

		IAttributeValue IAttributeValue.Resolve(IResolveContext context)
		{
			return this;
		}

		bool IAttributeValue.HasSameUnit(IAttributeValue other)
		{
			return false;
		}
		#endregion
	}
}
