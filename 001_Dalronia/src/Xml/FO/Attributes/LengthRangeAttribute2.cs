/*
 * Collects the parts of a length range (minimum, optimum, maximum, precedence and conditionality)
 * into one object, stored in the element's attribute collection under name.Left. Each static
 * parser writes one or more parts into that shared object and returns null; it creates the object
 * on first use through GetOrCreate. The object is both a value and a small collection keyed by
 * names from its own name table, and Resolve resolves the stored parts in place.
 */
using ValueResolver = Dalronia.Xml.AttributeParser;
using AttributeNameTable = Dalronia.Xml.NameTable;
using ErrorFactory = Dalronia.Xml.FO.ErrorLocation;
using IResolveContext = Dalronia.Xml.IContext;
using IAttributeValue = Dalronia.Xml.FO.IAttributeValue;
using AttributeName = Dalronia.Xml.PropertyName;
using System;
using System.Xml.Schema;
using Dalronia.Core;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Attributes
{
	class LengthRangeAttribute2 : IAttributeValue, IAttributeCollection
	{
		#region Static members
		/// <summary>
		/// A private table separate from the document's names. The five names below are created
		/// from it, and their Id values index Slots.
		/// </summary>
		static AttributeNameTable nameTable = new AttributeNameTable();

		public static readonly AttributeName MinimumName = nameTable["minimum"];
		public static readonly AttributeName OptimumName = nameTable["optimum"];
		public static readonly AttributeName MaximumName = nameTable["maximum"];
		public static readonly AttributeName PrecedenceName = nameTable["precedence"];
		public static readonly AttributeName ConditionalityName = nameTable["conditionality"];
		public static readonly IAttributeValue Inherit = Values.Inherit;
		#endregion

		/// <summary>
		/// Five slots, one per name. Every accessor indexes by PropertyName.Id, so any name whose
		/// Id is 5 or more throws IndexOutOfRangeException.
		/// </summary>
		protected 
			IAttributeValue[] Slots = new IAttributeValue[5];	// 5 - number of MinMaxOptimum attributes

		public const byte MinimumIndex = 1;
		public const byte OptimumIndex = 2;
		public const byte MaximumIndex = 3;

		#region Properties and interface members

		public IAttributeValue Minimum
		{
			get
			{
				return Slots[MinimumName.Id];
			}
			set
			{
				Slots[MinimumName.Id] = value;
			}
		}
		public IAttributeValue Optimum
		{
			get
			{
				return Slots[OptimumName.Id];
			}
			set
			{
				Slots[OptimumName.Id] = value;
			}
		}
		public IAttributeValue Maximum
		{
			get
			{
				return Slots[MaximumName.Id];
			}
			set
			{
				Slots[MaximumName.Id] = value;
			}
		}
		public IAttributeValue Precedence
		{
			get
			{
				return Slots[PrecedenceName.Id];
			}
			set
			{
				Slots[PrecedenceName.Id] = value;
			}
		}
		public IAttributeValue Conditionality
		{
			get
			{
				return Slots[ConditionalityName.Id];
			}
			set
			{
				Slots[ConditionalityName.Id] = value;
			}
		}
		int IAttributeValue.Type
		{
			get
			{
				return -10;
			}
		}

		/// <summary>
		/// Replaces each non-null slot with its resolved value, changing this object, and returns
		/// the same instance rather than a copy.
		/// </summary>
		IAttributeValue IAttributeValue.Resolve(IResolveContext context)
		{
			for (int i = 0; i < Slots.Length; i++)
			{
				if (Slots[i] != null)
				{
					Slots[i] = Slots[i].Resolve(context);
				}
			}
			return this;
		}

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

		bool IAttributeValue.HasSameUnit(IAttributeValue other)
		{
			return false;
		}

		#endregion

		#region IAttributeCollection Members

		public void Add(AttributeName name, IAttributeValue attribute)
		{
			Slots[name.Id] = attribute;
		}

		/// <summary>
		/// Always 5, the slot capacity, however many slots are actually set.
		/// </summary>
		public int Count
		{
			get
			{
				return 5;
			}
		}

		public void Remove(AttributeName name)
		{
			Slots[name.Id] = null;
		}

		public IAttributeValue this[AttributeName name]
		{
			get
			{
				return Slots[name.Id];
			}
			set
			{
				Slots[name.Id] = value;
			}
		}

		public AttributeNameTable Owner
		{
			get
			{
				return nameTable;
			}
		}

		#endregion

		/// <summary>
		/// Looks up the range object under name.Left. If that entry is missing or holds another
		/// kind of value, a new empty range replaces it there, so later parts for the same
		/// name.Left land in one object.
		/// </summary>
		public static LengthRangeAttribute2 GetOrCreate(IAttributeCollection attributes, AttributeName name)
		{
			LengthRangeAttribute2 x = attributes[name.Left] as LengthRangeAttribute2;
			if (x == null)
			{
				x = new LengthRangeAttribute2();
				attributes[name.Left] = x;
			}
			return x;
		}

		/// <summary>
		/// Stores a single component in the shared range object under name.Right and returns null,
		/// because the value lives in the range object and not under this attribute name.
		/// </summary>
		public static IAttributeValue ParseIntoSlot(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			if (value == "inherit")
			{
				GetOrCreate(attributes, name)[name.Right] = Inherit;
				return null;
			}
			// Non-inherit text must parse as a general value; on failure the range object is
			// neither created nor changed.
			IAttributeValue x = ValueResolver.ParseValue(factory, value);
			if (x != null)
			{
				GetOrCreate(attributes, name)[name.Right] = x;
				return null;
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}

		/// <summary>
		/// Precedence accepts inherit, force (stored as code 3) or any general value, each written
		/// to the Precedence slot; unknown text warns and changes nothing.
		/// </summary>
		public static IAttributeValue ParsePrecedence(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			IAttributeValue x;
			switch (value)
			{
				case "inherit":
					GetOrCreate(attributes, name).Precedence = Inherit;
					return null;
				case "force":
					GetOrCreate(attributes, name).Precedence = new XmlEnum(3);
					return null;
			}
			x = ValueResolver.ParseValue(factory, value);
			if (x != null)
			{
				GetOrCreate(attributes, name).Precedence = x;
				return null;
			}
			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}

		/// <summary>
		/// Every path returns null; an unknown keyword warns and leaves the Conditionality slot
		/// unchanged.
		/// </summary>
		public static IAttributeValue ParseConditionality(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			switch (value)
			{
				case "inherit":
					GetOrCreate(attributes, name).Conditionality = Inherit; 
					return null;
				case "discard":
					GetOrCreate(attributes, name).Conditionality = new XmlEnum(1);
					break;
				case "retain":
					GetOrCreate(attributes, name).Conditionality = new XmlEnum(2);
					break;
				default:
					factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
					break;
			}
			return null;
		}

		/// <summary>
		/// Applies one value to minimum, optimum and maximum, but only to slots that are still
		/// null, so parts parsed earlier keep their values. With minimum already 2pt, the value
		/// 12pt sets only optimum and maximum to 12pt. If the shorthand comes first, a later part
		/// overwrites its own slot.
		/// </summary>
		public static IAttributeValue Parse(AttributeName name, IXmlElement element, Factory factory, IAttributeCollection attributes, string value)
		{
			if (value == "inherit")
			{
				LengthRangeAttribute2 x = GetOrCreate(attributes, name);
				if (x.Minimum == null)
				{
					x.Minimum = Inherit;
				}
				if (x.Optimum == null)
				{
					x.Optimum = Inherit;
				}
				if (x.Maximum == null)
				{
					x.Maximum = Inherit;
				}
				return null;
			}
			IAttributeValue y = ValueResolver.ParseValue(factory, value);
			if (y != null)
			{
				LengthRangeAttribute2 z = GetOrCreate(attributes, name);
				if (z.Minimum == null)
				{
					z.Minimum = y;
				}
				if (z.Optimum == null)
				{
					z.Optimum = y;
				}
				if (z.Maximum == null)
				{
					z.Maximum = y;
				}
				return null;
			}

			factory.OnWarning(ErrorFactory.Create(element, name, factory.LineInfo), "Unknown value : " + value);
			return null;
		}

		/// <summary>
		/// MemberwiseClone would leave both copies sharing one Slots array, so the array is copied
		/// too; the slot values themselves stay shared between original and clone.
		/// </summary>
		public IAttributeCollection Clone()
		{
			LengthRangeAttribute2 x = MemberwiseClone() as LengthRangeAttribute2;
			if (Slots != null)
			{
				x.Slots = Slots.Clone() as IAttributeValue[];
			}
			return x;
		}
	}
}
