using System;

namespace Dalronia.Xml.Layout.SvgAttributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;

	internal partial class TransformAttribute
	{
		/// <summary>
		/// The value members of a transform step: it is written back as name(a, b, ...), and two
		/// steps are equal when their transforms and their argument lists are.
		/// </summary>
		public partial class TransformStep
		{
			/// <summary>The argument list and the transform's type under the names the SVG renderer reads.</summary>
			public Dalronia.Xml.Attributes.ListAttribute Arguments { get { return arguments; } }

			public int Kind { get { return transform.Type; } }

			public void ToString(TextBuilder builder)
			{
				transform.ToString(builder);
				builder.Append('(');
				if (arguments != null)
				{
					for (int i = 0; i < arguments.Items.Count; i++)
					{
						if (i > 0)
						{
							builder.Append(", ");
						}
						arguments.Items[i].ToString(builder);
					}
				}
				builder.Append(')');
			}

			public bool Equals(IAttributeValue other)
			{
				TransformStep step = other as TransformStep;
				if (ReferenceEquals(step, null) || !transform.Equals(step.transform))
				{
					return false;
				}
				if (arguments == null || step.arguments == null)
				{
					return arguments == step.arguments;
				}
				return arguments.Equals(step.arguments);
			}

			public override bool Equals(object obj)
			{
				return this.Equals(obj as IAttributeValue);
			}

			public override int GetHashCode()
			{
				return transform.GetHashCode();
			}
		}
	}
}
