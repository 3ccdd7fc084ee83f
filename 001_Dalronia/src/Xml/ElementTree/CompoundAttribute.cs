namespace Dalronia.Xml.ElementTree
{
	using System;

	using Dalronia.Xml.FO.Attributes;
	using IPropertyValue = Dalronia.Xml.FO.IAttributeValue;

	/// <summary>
	/// Base for a property made of several sub-values, stored in one array indexed by
	/// PropertyName.Id. Each index must be below the length set by the subclass, or the indexer
	/// throws.
	/// </summary>
	internal abstract class CompoundAttribute : IPropertyValue, IAttributeCollection
	{
		protected IPropertyValue[] items;

		public abstract NameTable PropertyNames { get; }

		NameTable IAttributeCollection.Owner
		{
			get
			{
				return PropertyNames;
			}
		}

		#region IPropertyValue Members
		int IPropertyValue.Type
		{
			get
			{
				// The negative type code -10 marks a compound value; the other negative codes used
				// here (-5, -6, -7) mark single value kinds.
				return -10;
			}
		}

		IPropertyValue IPropertyValue.Resolve(IContext context)
		{
			// Resolves each non-null part in place and returns this same instance, so resolving
			// changes the object itself rather than producing a copy.
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] != null)
				{
					items[i] = items[i].Resolve(context);
				}
			}
			return this;
		}

		// should never be called
		LengthValue IPropertyValue.ToLength(IContext context, double reference)
		{
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}

		// should never be called
		LengthValue IPropertyValue.ToLength(IContext context, PropertyName propertyName)
		{
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}

		// should never be called
		LengthValue IPropertyValue.ToLength(IContext context, PropertyName propertyName, PropertyName name)
		{
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}

		// should never be called
		double IPropertyValue.GetAbsolute(IContext context, PropertyName propertyName)
		{
			return double.NaN;
		}
		#endregion
		#region IAttributeCollection Members
		public void Add(PropertyName name, IPropertyValue value)
		{
			items[name.Id] = value;
		}

		public int Count
		{
			get
			{
				return items.Length;
			}
		}

		public void Remove(PropertyName name)
		{
			items[name.Id] = null;
		}

		public IPropertyValue this[PropertyName name]
		{
			get
			{
				return items[name.Id];
			}
			set
			{
				items[name.Id] = value;
			}
		}

		public IAttributeCollection Clone()
		{
			// The copy gets its own items array, so setting a slot on the clone leaves the
			// original untouched. The part values are still shared between the two.
			CompoundAttribute clone = MemberwiseClone() as CompoundAttribute;
			if (items != null)
			{
				clone.items = items.Clone() as IPropertyValue[];
			}
			return clone;
		}
		#endregion

		#region IPropertyValue.HasSameUnit (IPropertyValue)
		bool IPropertyValue.HasSameUnit(IPropertyValue other)
		{
			// A compound value never reports the same unit as any other value.
			return false;
		}
		#endregion
	}
}
