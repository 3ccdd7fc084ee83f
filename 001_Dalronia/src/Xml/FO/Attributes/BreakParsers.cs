/*
 * Maps break keywords to a keep value, a break value, or both, and writes them into other entries
 * of the attribute store instead of returning them. Keep values go into the WithinPage part of a
 * ConditionalSpacingSet, which is created when the store has none. Break values go into a break
 * attribute entry. An entry that already holds a value is never overwritten, so the first value
 * stored wins. Unknown keywords warn and return before anything is stored.
 */
using PropertyIds = Dalronia.Xml.FO.Formatting.XslFoSchema;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	internal class BreakParsers
	{		
		public static IAttributeValue ParseBreakBefore(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			// The switch sets one, both or neither of these: inherit sets both, avoid sets only
			// the keep value, always, left and right set only the break value, and auto sets
			// neither, so auto stores nothing.
			IAttributeValue keepValue = null;
			IAttributeValue breakValue = null;
			ConditionalSpacingSet keepSet;

			switch(value)
			{
			case "inherit":
				keepValue = Values.Inherit;
				breakValue = Values.Inherit;
				break;
			case "always":
				// always, left and right become break codes 3, 4 and 5, and avoid becomes keep
				// code 2.
				breakValue = new XmlEnum( 3 );
				break;
			case "avoid":
				keepValue = new XmlEnum( 2 );
				break;
			case "left":
				breakValue = new XmlEnum( 4 );
				break;
			case "right":
				breakValue = new XmlEnum( 5 );
				break;
			case "auto":
				break;
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}

			// An existing set is reused rather than replaced, so whatever it already holds is
			// kept.
			if(keepValue != null)
			{
				keepSet = attributes[PropertyIds.KeepWithNextAttribute] as ConditionalSpacingSet;
				if(keepSet == null)
				{
					keepSet = new ConditionalSpacingSet();
					attributes[PropertyIds.KeepWithNextAttribute] = keepSet;
				}
				// Only an empty WithinPage is filled, so a keep value already placed there is not
				// overwritten.
				if(keepSet.WithinPage == null)
				    keepSet.WithinPage = keepValue;
			}
			
			// The break value follows the same first-wins rule: an entry already in the store is
			// left as it is.
			if ((breakValue != null)&&(attributes[PropertyIds.BreakAfterAttribute] == null))
				attributes[PropertyIds.BreakAfterAttribute] = breakValue;
			
			// The real values live in the store, so null is the normal result here and not a sign
			// of failure.
			return null;
		}		
		
		public static IAttributeValue ParseBreakAfter(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			IAttributeValue keepValue = null;
			IAttributeValue breakValue = null;
			ConditionalSpacingSet keepSet;

			// Uses the same keyword-to-code mapping as ParseBreakBefore; only the target entries
			// in the store differ.
			switch (value)
			{
			case "inherit":
				keepValue = Values.Inherit;
				breakValue = Values.Inherit;
				break;
			case "always":
				breakValue = new XmlEnum( 3 );
				break;
			case "avoid":
				keepValue = new XmlEnum( 2 );
				break;
			case "left":
				breakValue = new XmlEnum( 4 );
				break;
			case "right":
				breakValue = new XmlEnum( 5 );
				break;
			case "auto":
				break;
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
				return null;
			}

			if (keepValue != null)
			{
				keepSet = attributes[PropertyIds.KeepWithPreviousAttribute] as ConditionalSpacingSet;
				if (keepSet == null)
				{
					keepSet = new ConditionalSpacingSet();
					attributes[PropertyIds.KeepWithPreviousAttribute] = keepSet;
				}
				if (keepSet.WithinPage == null)
				    keepSet.WithinPage = keepValue;
			}
			
			if ((breakValue != null)&&(attributes[PropertyIds.BreakBeforeAttribute] == null))
				attributes[PropertyIds.BreakBeforeAttribute] = breakValue;
			
			return null;
		}

		public static IAttributeValue ParseBreakInside(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
			IAttributeValue keepValue = null;

			// Here auto is stored as keep code 1, whereas the two methods above store nothing for
			// auto.
			switch(value)
			{
			case "inherit":
				keepValue = Values.Inherit;
				break;
			case "auto":
				keepValue = new XmlEnum( 1 );
				break;
			case "avoid":
				keepValue = new XmlEnum( 2 );
				break;
			default:
				factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
					"Unknown value : " + value);
				return null;
			}
			
			// This is true whenever the switch completes, because every case except default sets
			// keepValue.
			if(keepValue != null)
			{
				ConditionalSpacingSet keepSet = attributes[PropertyIds.KeepTogetherAttribute] as ConditionalSpacingSet;
				if(keepSet == null)
				{
					keepSet = new ConditionalSpacingSet();
					attributes[PropertyIds.KeepTogetherAttribute] = keepSet;
				}
				if(keepSet.WithinPage == null)
				    keepSet.WithinPage = keepValue;
			}

			// As in the other methods, the result is in the store and null is returned on success.
			return null;
		}
	}
}
