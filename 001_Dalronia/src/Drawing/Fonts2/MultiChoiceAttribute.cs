namespace Dalronia.Drawing.Fonts2
{
	using Dalronia.Core;

	/// <summary>
	/// One choice of an enumerated setting: the name shown, the value it stands for and its
	/// position in the list. Without a value the name is the value.
	/// </summary>
	internal class MultiChoiceAttribute : DynamicTypeDescriptor.EnumValueAttribute
	{
		public MultiChoiceAttribute(string name, object value, int index) : base(name, value, index) { }

		public MultiChoiceAttribute(string name, int index) : base(name, name, index) { }
	}
}
