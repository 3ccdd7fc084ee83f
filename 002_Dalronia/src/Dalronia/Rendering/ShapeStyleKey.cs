using System;
using Dalronia.n5619;

namespace Dalronia.Rendering
{
    /// <summary>
    /// Key that identifies a shape style by its identifier or type.
    /// </summary>
    internal class ShapeStyleKey
    {
        private SpreadsheetElement _element;
        private string _identifier;
        private string _type;

        public string Identifier
        {
            get { return _identifier; }
        }

        public string Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Either attribute may be missing, which leaves that value null.
        /// </summary>
        public ShapeStyleKey(SpreadsheetElement element)
        {
            _element = element;
            _identifier = element.Attributes[2060] == null ? null : element.Attributes[2060].ToString();
            _type = element.Attributes[4472] == null ? null : element.Attributes[4472].ToString();
        }

        public bool Equals(ShapeStyleKey other)
        {
            // Keys match on the identifier when either key has one, else on the type, and two
            // nulls count as equal.
            if (_identifier != null || other._identifier != null)
            {
                return _identifier == other._identifier;
            }
            return _type == other._type;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ShapeStyleKey))
            {
                return false;
            }
            ShapeStyleKey key = obj as ShapeStyleKey;
            // A null other would throw here since Equals dereferences it; the is-check rules out
            // null before this call.
            return Equals(key);
        }

        public override int GetHashCode()
        {
            // The hash uses the identifier when present, else the type, else 0.
            int hash = 0;
            if (_identifier != null)
            {
                hash = _identifier.GetHashCode();
            }
            else if (_type != null)
            {
                hash += _type.GetHashCode();
            }
            return hash;
        }
    }
}
