/*
 * Holds a list of attribute values as one value whose kind reports as a list. Resolving it
 * resolves each non-null item in place and returns the same object. Length and absolute
 * conversions yield NaN with no unit, and the unit comparison returns false for any argument.
 */
namespace Dalronia.Xml {
    using System;


    

    

    

    


    using System.Xml;






    

    internal class CompositeExpression : FO.IAttributeValue
    {
        
        /// <summary>
        /// May be null; Resolve skips a null array and null entries. The constructor stores the
        /// caller's array itself, so resolving overwrites that array's entries.
        /// </summary>
        public FO.IAttributeValue[] Items;

        
        public CompositeExpression (FO.IAttributeValue[] items)
        {
            this.Items = items;
        }

        
        int FO.IAttributeValue.Type
        {
        
        	get { return ObjectKind.List; }
        
        }

        FO.IAttributeValue FO.IAttributeValue.Resolve (IContext context)
        {
            if (Items != null)
            {
                for (int index = 0; index < Items.Length; index++)
                {
                    if (Items[index] != null)
                    {
                        // Each slot is replaced by its own resolved result, so a later call
                        // resolves values that were already resolved.
                        Items[index] = Items[index].Resolve(context);
                    }
                }
            }
            // Returns this composite rather than a new one, so the caller keeps the same object
            // with updated items.
            return this;
        }
        
        LengthValue FO.IAttributeValue.ToLength (IContext context, double basis)
        {
            // A list has no single length, so every overload gives NaN with unit None regardless
            // of basis or property.
            return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
        }

        LengthValue FO.IAttributeValue.ToLength (IContext context, PropertyName property)
        {
            return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
        }

        LengthValue FO.IAttributeValue.ToLength (IContext context, PropertyName property, PropertyName name)
        {
            return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
        }
        
        double FO.IAttributeValue.GetAbsolute (IContext context, PropertyName property)
        {
            return double.NaN;
        }

        bool FO.IAttributeValue.HasSameUnit (FO.IAttributeValue other)
        {
            return false;
        }
    }
}
