/*
 * Produces an empty-value field result from the whole argument text, guaranteeing a non-null
 * value.
 */
namespace Dalronia.Formatting.Fields
{
    class EmptyValueField : ArgumentField
    {
        public EmptyValueField(string name, DocumentPart context, string arguments) : base(name, context, arguments) { }
        public override FieldResult CreateResult()
        {
            FieldResult n = CreateResult(new string[] { this.ArgumentText }, null);
            n.IsEmptyValue = true;
            // A null value becomes an empty string, so callers read "" instead of null.
            if (n.Value == null)
            {
                n.Value = string.Empty;
            }
            return n;
        }
    }
}
