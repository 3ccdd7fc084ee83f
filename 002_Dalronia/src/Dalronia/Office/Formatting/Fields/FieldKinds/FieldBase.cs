namespace Dalronia.Office.Formatting.Fields.FieldKinds
{
	/// <summary>
	/// A named field of a field table (FieldTable). Evaluate takes the field's instruction and its
	/// switches (name and argument pairs) and returns the text that stands for the field. A plain
	/// field answers its stored value; the derived fields compute it (DateField), or write a code
	/// the page layout fills in later (PageField, NumPagesField).
	/// </summary>
	internal class FieldBase
	{
		private readonly string name;
		private string value;

		public FieldBase(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public string Name
		{
			get { return name; }
		}

		public string Value
		{
			get { return value; }
			protected set { this.value = value; }
		}

		/// <summary>
		/// The instruction is evaluated first, then the switches, which may replace the value.
		/// </summary>
		public string Evaluate(string instruction, PackageItem[] items)
		{
			Evaluate(instruction);
			return Evaluate(items ?? new PackageItem[0]);
		}

		protected virtual string Evaluate(string format)
		{
			return Value;
		}

		protected virtual string Evaluate(PackageItem[] items)
		{
			return Render(items);
		}

		/// <summary>
		/// The text of the field once its switches are applied.
		/// </summary>
		protected virtual string Render(PackageItem[] items)
		{
			return Value;
		}
	}
}
