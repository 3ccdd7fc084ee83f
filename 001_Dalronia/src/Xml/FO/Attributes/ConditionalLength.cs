/*
 * Holds a pair made of a length and a condition, which separate attributes on one element fill in
 * piece by piece. Each static parse method finds or creates the pair in the store under name.Left,
 * fills in its own part and returns null, so the pair carries the result rather than the return
 * value. Every parse call also sets HasPaddingsAttribute. The type also acts as a small attribute
 * store that exposes only the condition under ConditionName, and as an attribute value whose
 * length queries all give NaN.
 */
using CompositeExpression = Dalronia.Xml.CompositeExpression;
using ValueResolver = Dalronia.Xml.AttributeParser;
using PropertyIds = Dalronia.Xml.FO.Formatting.XslFoSchema;
using AttributeNameTable = Dalronia.Xml.NameTable;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IResolveContext = Dalronia.Xml.IContext;
using AttributeStore = Dalronia.Xml.IAttributeCollection;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Attributes;


namespace Dalronia.Xml.FO.Attributes
{	
	internal class ConditionalLength : IAttributeValue, AttributeStore
	{
		public ConditionalLength()
		{
		}
		
		/// <summary>
		/// The first argument becomes the length and the second the condition.
		/// </summary>
		public ConditionalLength(IAttributeValue length, IAttributeValue condition)
		{
			secondaryValue = condition;
			primaryValue = length;
		}

		public IAttributeValue Length
		{
			get { return primaryValue; }
			set { primaryValue = value; }
		}

	    public IAttributeValue Secondary
		{
			get { return secondaryValue; }
			set { secondaryValue = value; }
		}
        
        /// <summary>
        /// Non-null parts of other replace this object's parts, and null parts leave the current
        /// value. For example, merging {10pt, null} into {5pt, retain} gives {10pt, retain}. A null
        /// other changes nothing.
        /// </summary>
        public void MergeFrom(ConditionalLength other)
        {
            if (other != null)
            {
                if (other.primaryValue != null)
	                primaryValue = other.primaryValue;
                if (other.secondaryValue != null)
	                secondaryValue = other.secondaryValue;
            }
        }	    

	    /// <summary>
	    /// Taken from BorderAttribute, so the indexer, Add and Remove all recognise the same name.
	    /// </summary>
	    public static readonly AttributeName ConditionName = BorderAttribute.ConditionalityName;

		protected IAttributeValue secondaryValue;

		/// <summary>
		/// Numbers the length part of the pair, as ConditionSlot numbers the condition.
		/// </summary>
		public const byte LengthSlot = 1;

	    protected IAttributeValue primaryValue;

		public const byte ConditionSlot = 2;

		/// <summary>
		/// Keyed by name.Left, so length and condition attributes that share a Left reach the same
		/// object. If that entry holds some other type, the as cast gives null and a fresh pair
		/// replaces it.
		/// </summary>
		private static ConditionalLength GetOrCreate(AttributeStore attributes, AttributeName name)
		{
			ConditionalLength conditional = attributes[name.Left] as ConditionalLength;
			if (conditional == null)
			{
				conditional = new ConditionalLength(null, null);
				attributes[name.Left] = conditional;
			}
			return conditional;
		}
        
		public static IAttributeValue ParseConditionalLength(AttributeName name, IXmlElement element, 
			Factory factory, AttributeStore attributes, string value)
		{
            // Set before the value is parsed, so even an unknown value sets this entry.
            attributes[PropertyIds.HasPaddingsAttribute] = Values.Inherit;

			// The pair is created even when the value later fails, so a warning still leaves an
			// empty pair in the store.
			ConditionalLength conditional = ConditionalLength.GetOrCreate(attributes, name);

			switch (value)
			{
			case "inherit":
                // The first value wins: a length already in the pair is kept.
                if (conditional.primaryValue == null)
                    conditional.primaryValue = Values.Inherit;
                break;
			default:
                IAttributeValue parsed = ValueResolver.ParseValue(factory, value);
                if (parsed != null)
                {
                    if (conditional.primaryValue == null)
                        conditional.primaryValue = parsed;
                }
                else
                {
                    // The warning does not clear the pair, so its length stays as it was.
                    factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo),
                        "Unknown value : " + value);
                }
                break;
			}

			return null;
		}

		public static IAttributeValue ParseDiscardRetain(AttributeName name, IXmlElement element,
			Factory factory, AttributeStore attributes, string value)
		{
            attributes[PropertyIds.HasPaddingsAttribute] = Values.Inherit;

			// discard and retain become codes 1 and 2; as with the length, a condition that is
			// already set is not replaced.
			ConditionalLength conditional = ConditionalLength.GetOrCreate(attributes, name);

			switch(value)
			{
			case "inherit":
                if (conditional.secondaryValue == null)
                    conditional.secondaryValue = Values.Inherit;
                break;
			case "discard":
                if (conditional.secondaryValue == null)
                    conditional.secondaryValue = new XmlEnum(1);
                break;
			case "retain":
                if (conditional.secondaryValue == null)
                    conditional.secondaryValue = new XmlEnum(2);
                break;
			default:
                factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), 
					"Unknown value : " + value);
                break;
			}

			return null;
		}
        public static IAttributeValue ParseLengthList(AttributeName name, IXmlElement element,
    Factory factory, AttributeStore attributes, string value)
        {
            attributes[PropertyIds.HasPaddingsAttribute] = Values.Inherit;

            ConditionalLength conditional = ConditionalLength.GetOrCreate(attributes, name);

            switch (value)
            {
                case "inherit":
                    // Unlike ParseConditionalLength, this branch overwrites any length that is
                    // already set.
                    conditional.primaryValue = Values.Inherit;
                    break;
                default:
                    // This branch sends no warning, so the result of ParseList goes into the
                    // CompositeExpression even when the text is unknown.
                    conditional.primaryValue = new CompositeExpression(ValueResolver.ParseList(factory, value));
                    break;
            }

            return null;
        }        

		/// <summary>
		/// MemberwiseClone is a shallow copy, so the clone and the original share the same length
		/// and condition objects.
		/// </summary>
		public AttributeStore Clone()
		{
			return MemberwiseClone() as ConditionalLength;
		}

		int IAttributeValue.Type
		{
			get { return ObjectKind.Length; }
		}

		/// <summary>
		/// Resolves both parts in place, replacing each one with its resolved form.
		/// </summary>
		IAttributeValue IAttributeValue.Resolve(IResolveContext context)
		{
			if(primaryValue != null)
			    primaryValue = primaryValue.Resolve(context);
			if(secondaryValue != null)
			    secondaryValue = secondaryValue.Resolve(context);
			return null;
		}

		/// <summary>
		/// A pair has no single length, so every length query reports NaN with no unit, and
		/// GetAbsolute gives NaN as well.
		/// </summary>
		LengthValue IAttributeValue.ToLength(IResolveContext context, double reference)
		{
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}

		LengthValue IAttributeValue.ToLength(IResolveContext context, AttributeName reference)
		{
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}

		LengthValue IAttributeValue.ToLength(IResolveContext context, AttributeName reference, AttributeName name)
		{
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}

		double IAttributeValue.GetAbsolute(IResolveContext context, AttributeName reference)
		{
			return double.NaN;
		}

		bool IAttributeValue.HasSameUnit(IAttributeValue other)
		{
			return false;
		}

		/// <summary>
		/// Only the condition can be reached as an attribute; any other name is ignored here, in
		/// Remove and in the indexer setter.
		/// </summary>
		public void Add(AttributeName name, IAttributeValue attribute)
		{
			if(name == ConditionName)
				secondaryValue = attribute;
		}

		/// <summary>
		/// Always 1, counting the condition slot whether or not it holds a value.
		/// </summary>
		public int Count
		{
			get { return 1; }
		}

		public void Remove(AttributeName name)
		{
			if(name == ConditionName)
				secondaryValue = null;
		}

		public IAttributeValue this[AttributeName name]
		{
			get 
			{ 
				if(name == ConditionName) 
					return secondaryValue;
				return null;
			}
		    set
		    {
		        if (name == ConditionName) 
					secondaryValue = value;
		    }
		}

		/// <summary>
		/// Names are looked up in BorderAttribute's table, matching where ConditionName comes from.
		/// </summary>
		public AttributeNameTable Owner
		{
			get { return BorderAttribute.Properties; }
		}
    }
}
