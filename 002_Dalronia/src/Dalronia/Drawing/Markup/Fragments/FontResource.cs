/*
 * Holds an immutable font reference made of a scope fragment, a public flag, a name and an owning
 * page builder, and gives it value equality. Equals and GetHashCode both use the same four fields,
 * so instances that compare equal also hash alike and can serve as dictionary keys. ToString
 * renders the name and adds the scope only when one is set.
 */
namespace Dalronia.Drawing.Markup.Fragments {
    using Dalronia.Drawing.Layout;
    using Dalronia.Publisher.Layout;
    using IStyled = Dalronia.Drawing.Layout.IStyled;
    using Fragment = Dalronia.Drawing.Layout.ShapeBase;

    public class FontResource : IStyled
    {
        private readonly Fragment scope;
        private readonly bool isPublic;
        private readonly string name;
        private readonly PageBuilder owner;

        public FontResource(Fragment scope, bool isPublic, string name, PageBuilder owner)
        {
            this.scope = scope;
            this.isPublic = isPublic;
            this.name = name;
            this.owner = owner;
        }

        public Fragment Scope
        {
            get
            {
                return this.scope;
            }
        }

        public bool IsPublic
        {
            get
            {
                return this.isPublic;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public PageBuilder Owner
        {
            get
            {
                return this.owner;
            }
        }

        public bool Equals(FontResource other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            // Owner and scope go through static object.Equals, so two null values count as equal;
            // name uses string ==, an ordinal value comparison.
            return Equals(owner, other.owner) && isPublic==other.isPublic && name==other.name && Equals(scope, other.scope);
        }

        public override bool Equals(object obj)
        {
            // A null argument or one that is not a FontResource becomes null through the cast,
            // which the typed overload reports as unequal.
            return Equals(obj as FontResource);
        }

        public override int GetHashCode()
        {
            // Combines the hashes of the four fields that Equals compares with XOR.
            return Utils.GetHashCode(owner) ^ name.GetHashCode() ^ Utils.GetHashCode(scope) ^ isPublic.GetHashCode();
        }

        public override string ToString()
        {
            // With name "a" and a scope that prints as "s", this gives "external:a#s"; with no
            // scope it gives "external:a".
            if (!ReferenceEquals(scope, null))
            {
                return string.Format("external:{0}#{1}", name, scope);
            }
            return string.Format("external:{0}", name);
        }
    }
}
