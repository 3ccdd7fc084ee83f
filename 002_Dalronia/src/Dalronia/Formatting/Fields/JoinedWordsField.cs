/*
 * Builds a field result whose value is the collected argument items after the first, joined by
 * single spaces.
 */
using System.Text;
namespace Dalronia.Formatting.Fields
{
    class JoinedWordsField : ArgumentField
    {
        protected FieldCollection Source;
        public JoinedWordsField(string name, DocumentPart context, string arguments) : base(name, context, arguments) { }
        public override FieldResult CreateResult()
        {
            base.CollectParts();
            _ = parts.Items[0];
            if (parts.Items.Count > 1)
            {
                _ = parts.Items[1];
            }
            StringBuilder sb = new StringBuilder();
            // Starting at index 1 skips the first item, so items "x", "a", "b" yield "a b".
            for (int i = 1; i < parts.Items.Count; i++)
            {
                sb.Append(parts.Items[i]);
                // No space is appended after the final item, so there is no trailing space.
                if (i != parts.Items.Count - 1)
                {
                    sb.Append(' ');
                }
            }
            return new FieldResult(Name) { Value = sb.ToString() };
        }
    }
}
