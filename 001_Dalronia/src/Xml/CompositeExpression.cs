namespace Dalronia.Xml {
    using System;


    

    

    

    


    using System.Xml;






    

    /// <summary>
    /// Groups several attribute values into one; resolving it resolves each part in place and
    /// yields the same instance.
    /// </summary>
    internal class CompositeExpression : n1B74Attribute
    {
        
        public n1B74Attribute[] Items;

        
        public CompositeExpression (n1B74Attribute[] items)
        {
            this.Items = items;
        }

        
        int n1B74Attribute.Type
        {
        
        	// Fixed type code -9 marks a compound value.
        	get { return -9; }
        
        }

        /// <summary>
        /// Null array and null entries are skipped. Each part is overwritten by its resolved
        /// result, so the array is changed in place and a second call resolves the already resolved
        /// parts.
        /// </summary>
        n1B74Attribute n1B74Attribute.n1CCA (IContext context)
        {
            if (Items != null)
            {
                for (int index = 0; index < Items.Length; index++)
                {
                    if (Items[index] != null)
                    {
                        Items[index] = Items[index].n1CCA(context);
                    }
                }
            }
            return this;
        }
        
        LengthValue n1B74Attribute.n1B9A (IContext context, double basis)
        {
            // A compound value has no single length, so every length request yields NaN with no
            // unit.
            return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
        }

        LengthValue n1B74Attribute.n1B9A (IContext context, PropertyName property)
        {
            return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
        }

        LengthValue n1B74Attribute.n1B9A (IContext context, PropertyName property, PropertyName name)
        {
            return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
        }
        
        double n1B74Attribute.n1B9B (IContext context, PropertyName property)
        {
            // NaN for the same reason: no single number stands for the whole group.
            return double.NaN;
        }

        bool n1B74Attribute.n2334 (n1B74Attribute other)
        {
            // Never equal to anything, not even itself.
            return false;
        }
    }
}
