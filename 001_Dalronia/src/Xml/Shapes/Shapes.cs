/*
 * Declares keyword tables for shape attributes. Each class maps lowercase keyword strings to Token
 * objects carrying an integer code, and exposes a static Parser delegate that XmlTreeParser can
 * call for an attribute. Each Parse tries CssValueParser.TryApplyKeyword against its own table;
 * when no keyword applies, the attribute goes to ElementInfo.ValidateAttribute. DashStyleKeywords
 * also accepts whatever CssValueParser.ApplyNothing handles, and turns a parsed value back into a
 * numeric dash array. ListValueParser instead stores the raw text and registers it with the
 * nearest shape ancestor.
 */
using System;
using System.Collections;

using Dalronia;
using Dalronia.XML;

namespace Dalronia.XML.Shapes
{

    internal sealed class OccurrenceKeywords
    {

        /// <summary>
        /// Integer codes carried by the Tokens below. Code that switches on a value's Type compares
        /// against them, so they must stay distinct within a class.
        /// </summary>
        public const int Ignore = 2;
        public const int AtLeast = 3;
        public const int AtMost = 4;

        private static readonly Hashtable s_names;

        public static readonly XmlTreeParser.AttributeParseHandler Parser;

        /// <summary>
        /// The static constructor runs before the first access to any static member, so s_names is
        /// filled before Parser can be invoked.
        /// </summary>
        static OccurrenceKeywords()
        {
            Parser = new XmlTreeParser.AttributeParseHandler(Parse);

            s_names = new Hashtable(3);
            // Keys are stored as Dalronia.Core.TextSlice values, not plain strings. Each Token
            // pairs its code with its keyword text.
            s_names[(Dalronia.Core.TextSlice)"ignore"] = new Token(Ignore, "ignore");
            s_names[(Dalronia.Core.TextSlice)"atleast"] = new Token(AtLeast, "atleast");
            s_names[(Dalronia.Core.TextSlice)"atmost"] = new Token(AtMost, "atmost");
        }

        private static void Parse(XmlReaderBase source, ElementInfo info, IXmlNode node)
        {
            // A word that matches no keyword is passed to ValidateAttribute rather than dropped
            // silently.
            if (!CssValueParser.TryApplyKeyword(s_names, source, info, node))
            {
                ElementInfo.ValidateAttribute(source, info, node);
            }
        }
        
    }
    

	internal sealed class DashStyleKeywords
	{

		public const int Solid = 2;
		public const int ShortDash = 3;
		public const int ShortDot = 4;
		public const int ShortDashDot = 5;
		public const int ShortDashDotDot = 6;
		public const int Dot = 7;
		public const int Dash = 8;
		public const int LongDash = 9;
		public const int DashDot = 10;
		public const int LongDashDot = 11;
		public const int LongDashDotDot = 12;

		private static readonly Hashtable s_names;

		public static readonly XmlTreeParser.AttributeParseHandler Parser;

		static DashStyleKeywords()
		{
			Parser = new XmlTreeParser.AttributeParseHandler(Parse);

			s_names = new Hashtable(LongDashDot);
			s_names[(Dalronia.Core.TextSlice)"solid"] = new Token(Solid, "solid");
			s_names[(Dalronia.Core.TextSlice)"shortdash"] = new Token(ShortDash, "shortdash");
			s_names[(Dalronia.Core.TextSlice)"shortdot"] = new Token(ShortDot, "shortdot");
			s_names[(Dalronia.Core.TextSlice)"shortdashdot"] = new Token(ShortDashDot, "shortdashdot");
			s_names[(Dalronia.Core.TextSlice)"shortdashdotdot"] = new Token(ShortDashDotDot, "shortdashdotdot");
			s_names[(Dalronia.Core.TextSlice)"dot"] = new Token(Dot, "dot");
			s_names[(Dalronia.Core.TextSlice)"dash"] = new Token(Dash, "dash");
			s_names[(Dalronia.Core.TextSlice)"longdash"] = new Token(LongDash, "longdash");
			s_names[(Dalronia.Core.TextSlice)"dashdot"] = new Token(DashDot, "dashdot");
			s_names[(Dalronia.Core.TextSlice)"longdashdot"] = new Token(LongDashDot, "longdashdot");
			s_names[(Dalronia.Core.TextSlice)"longdashdotdot"] = new Token(LongDashDotDot, "longdashdotdot");
		}

		private static void Parse(XmlReaderBase source, ElementInfo info, IXmlNode node)
		{
			// Keyword lookup runs first. ApplyNothing is tried only when no keyword matched, and
			// validation runs only if both fail.
			if (!CssValueParser.TryApplyKeyword(s_names, source, info, node) && !CssValueParser.ApplyNothing(source, info, node))
			{
				ElementInfo.ValidateAttribute(source, info, node);
			}
		}

		/// <summary>
		/// Turns a parsed dash value into an array of alternating dash and gap lengths. Null input,
		/// Solid and unknown codes all return null, meaning no pattern. Each keyword case allocates
		/// a new array on every call.
		/// </summary>
		public static Double[] GetDashArray(IXmlValue value)
		{
			if (value == null)
			{
				return null;
			}
			switch (value.Type)
			{
				case Solid:

					return null;

				case ShortDash:

					double[] shortDash = new double[2];
					shortDash[0] = 2;
					shortDash[1] = 2;

					return shortDash;

				// Arrays made with new double[n] start zeroed, so ShortDot yields {0, 1} and Dot
				// yields {0, 2}: each starts with a zero-length dash followed by a gap.
				case ShortDot:

					double[] shortDot = new double[2];
					shortDot[1] = 1;

					return shortDot;

				case ShortDashDot:

					return new double[4] { 2, 2, 0, 2 };

				case ShortDashDotDot:

					return new double[6] { 2, 2, 0, 2, 0, 2 };

				case Dot:

					double[] dot = new double[2];
					dot[1] = 2;

					return dot;

				case Dash:

					double[] dash = new double[2];
					dash[0] = 4;
					dash[1] = 2;

					return dash;

				case LongDash:

					double[] longDash = new double[2];
					longDash[0] = 8;
					longDash[1] = 2;

					return longDash;

				case DashDot:

					return new double[4] { 4, 2, 1, 2 };

				case LongDashDot:

					return new double[4] { 8, 2, 1, 2 };

				case LongDashDotDot:
					return new double[] { 8, 2, 1, 2, 1, 2 };
                // For type -7 the value is treated as a CssValueParser.NumericList. If it is some
                // other type, the as-cast gives null, and so does the method.
                case -7:
                    return (value as CssValueParser.NumericList)?.Values;

				default:

					return null;
			}
		}

	}


	/// <summary>
	/// Line cap keywords; a value matching none of the three goes to validation.
	/// </summary>
	internal class LineCapKeywords
	{

		public const int Flat = 2;
		public const int Square = 3;
		public const int Round = 4;

		private static readonly Hashtable s_names;

		public static readonly XmlTreeParser.AttributeParseHandler Parser;

		static LineCapKeywords()
		{
			Parser = new XmlTreeParser.AttributeParseHandler(Parse);

			s_names = new Hashtable(3);
			s_names[(Dalronia.Core.TextSlice)"flat"] = new Token(Flat, "flat");
			s_names[(Dalronia.Core.TextSlice)"square"] = new Token(Square, "square");
			s_names[(Dalronia.Core.TextSlice)"round"] = new Token(Round, "round");
		}

		private static void Parse(XmlReaderBase source, ElementInfo info, IXmlNode node)
		{
			if (!CssValueParser.TryApplyKeyword(s_names, source, info, node))
			{
				ElementInfo.ValidateAttribute(source, info, node);
			}
		}

	}


	internal class ListValueParser
	{

		/// <summary>
		/// Stores the raw attribute text under the current attribute tag as an IdentifierValue,
		/// then adds the same text to the shape ancestor that FormulaShape.FindShapeAncestor finds
		/// from node.
		/// </summary>
		private static void Parse(XmlReaderBase source, ElementInfo info, IXmlNode node)
		{
			node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(source.AttributeValue));

			FormulaShape.FindShapeAncestor(node).Add(source.AttributeValue);
		}

		/// <summary>
		/// The delegate is created by a static field initializer, so it exists before first use,
		/// just as the keyword classes' Parser does.
		/// </summary>
		public static readonly XmlTreeParser.AttributeParseHandler Parser = new XmlTreeParser.AttributeParseHandler(Parse);

	}


	/// <summary>
	/// Fill type keywords. Each entry maps a name to its code, and a value matching none of them
	/// goes to validation.
	/// </summary>
	internal class FillTypeKeywords
	{

		public const int Solid = 2;
		public const int Tile = 3;
		public const int Pattern = 4;
		public const int Frame = 5;
		public const int Gradient = 6;
		public const int GradientRadial = 7;

		private static readonly Hashtable s_names;

		public static readonly XmlTreeParser.AttributeParseHandler Parser;


		static FillTypeKeywords()
		{
			Parser = new XmlTreeParser.AttributeParseHandler(Parse);

			s_names = new Hashtable(4);
			s_names[(Dalronia.Core.TextSlice)"solid"] = new Token(Solid, "solid");
			s_names[(Dalronia.Core.TextSlice)"tile"] = new Token(Tile, "tile");
			s_names[(Dalronia.Core.TextSlice)"pattern"] = new Token(Pattern, "pattern");
			s_names[(Dalronia.Core.TextSlice)"frame"] = new Token(Frame, "frame");
			s_names[(Dalronia.Core.TextSlice)"gradient"] = new Token(Gradient, "gradien");
			s_names[(Dalronia.Core.TextSlice)"gradientRadial"] = new Token(GradientRadial, "gradientRadial");
		}

		private static void Parse(XmlReaderBase source, ElementInfo info, IXmlNode node)
		{
			if (!CssValueParser.TryApplyKeyword(s_names, source, info, node))
			{
				ElementInfo.ValidateAttribute(source, info, node);
			}
		}

	}	
	
}
