/*
 * Defines names with a numeric identity and an attached value, a composite name that also carries
 * a left and a right name, and an enumeration-style attribute value holding one byte code.
 * Equality between names goes by the numeric id alone, so two names with different text but the
 * same id are equal. A name also equals a plain string holding its text. The enum value answers
 * every length query with NaN.
 */
using System;

namespace Dalronia.Xml {

#region Enums

	// Encapsulates a name with an identifier and an associated value
	internal class PropertyName {
		protected string name;
		protected int id;
		protected object data;
		internal PropertyName(string name, int index, object data) {
			this.name = name; id = index; this.data = data;
		}
		public string Name {
			get {return name;}
		}
		public int Id {
			get {return id;}
		}
		public object Value {
			get {return data;}
			set {data = value;}
		}
		/// <summary>
		/// A plain name is its own left side and has no right side. FunctionSymbol overrides both.
		/// </summary>
		public virtual PropertyName Left {
			get {return this;}
		}
		public virtual PropertyName Right {
			get {return null;}
		}
		/// <summary>
		/// Against a string the text is compared, not the id. The relation is one-way:
		/// string.Equals given a PropertyName is false, because a string only equals another
		/// string.
		/// </summary>
		public override bool Equals(object obj) {
			PropertyName ln = obj as PropertyName;
			if (ln != null) return id == ln.id;
			string s = obj as string;
			return s != null && s == name;
		}
		/// <summary>
		/// The hash is the id, which keeps it consistent with Equals between names. A string that
		/// Equals a name hashes differently, so a hashtable keyed by names will not find an entry
		/// by its text.
		/// </summary>
		public override int GetHashCode() {
			return id;
		}
		public override string ToString() {
			return name;
		}
		/// <summary>
		/// The casts to object stop the null tests from calling this operator again. Two nulls are
		/// equal; one null and one name are not.
		/// </summary>
		public static bool operator==(PropertyName a, PropertyName b) {
			if ((object)a == null) return (object)b == null;
			if ((object)b == null) return false;
			return a.Id == b.Id;
		}
		public static bool operator!=(PropertyName a, PropertyName b) {
			if ((object)a == null) return (object)b != null;
			if ((object)b == null) return true;
			return a.Id != b.Id;
		}
	}
	internal class FunctionSymbol : PropertyName {
		protected PropertyName left;
		protected PropertyName right;
		/// <summary>
		/// Left and right are stored as given. Equality still goes by this symbol's own id, so the
		/// operands do not affect it.
		/// </summary>
		internal FunctionSymbol(string name, int index, PropertyName left, PropertyName right, object data) : base(name, index, data) {
			this.left = left; this.right = right;
		}
		public override PropertyName Left {
			get {return left;}
		}
		public override PropertyName Right {
			get {return right;}
		}
	}

	// An attribute that has a fixed set of possible values.
	internal class XmlEnum : FO.IAttributeValue {
		/// <summary>
		/// The byte code is reported as the attribute Type, so it ranges from 0 to 255.
		/// </summary>
		private byte kind;
		public XmlEnum(byte value) { kind = value; }

		int FO.IAttributeValue.Type {
			get {return kind;}
		}
		FO.IAttributeValue FO.IAttributeValue.Resolve(IContext context) {
			return this;
		}
		/// <summary>
		/// Every length conversion of an enum value gives NaN with no unit, and GetAbsolute also
		/// gives NaN, so a keyword never turns into a length.
		/// </summary>
		LengthValue FO.IAttributeValue.ToLength(IContext context, double reference) {
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}
		LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName property) {
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}
		LengthValue FO.IAttributeValue.ToLength(IContext context, PropertyName property, PropertyName name) {
			return new LengthValue(double.NaN, LengthValue.LengthUnit.None);
		}
		double FO.IAttributeValue.GetAbsolute(IContext context, PropertyName property) {
			return double.NaN;
		}
		bool FO.IAttributeValue.HasSameUnit(FO.IAttributeValue other) {
			return false;
		}
	}

#endregion
}
