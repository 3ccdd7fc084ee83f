using System;
using System.Xml;
using System.Drawing;
using Dalronia.Xml;
using Dalronia.MathML;

namespace Dalronia.MathML
{
	/// <summary>
	/// This class wrapps the &lt;mroot&gt; element.
	/// </summary>
	internal class RadicalNode : MathElement
	{
		/// <summary>
		/// Both stay null for an empty element tag or missing children, which the end of ReadSuffix
		/// reports as a warning.
		/// </summary>
		protected MathElement baseElement;
		protected MathElement indexElement;
		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public RadicalNode( MathMlParser ownerDocument ) : base( ownerDocument )
		{
		}
		/// <summary>
		/// Constructs an instance with inherited properties.
		/// </summary>
		/// <param name="ownerDocument">
		/// This MathMLElement is owned by it.
		/// </param>
		public RadicalNode(MathMlParser ownerDocument, Dalronia.Xml.MathEntityReader reader)
			: base(ownerDocument, reader)
		{ }
		protected override void ReadPrefix(Dalronia.Xml.MathEntityReader reader)
		{
			// TRANSFORM FROM SPECIFIESD VALUES
			base.ReadPrefix(reader);
		}
		protected override void ReadSuffix(Dalronia.Xml.MathEntityReader reader)
		{
			// IF THIS ELEMNET IS NOT AN "empty-element tag"
			// for example:
			// <mroot [attributes]/>
			// then parse the contents of this section
			// for example:
			// <mroot [attributes]> ... </mroot>
			if (!reader.IsEmptyElement)
			{
				// SKIP THROUGH ELEMENTS
				int childCount = 0;
				while (reader.Read() && !(
					(
						reader.NodeType == System.Xml.XmlNodeType.EndElement
						&& reader.LocalName.Equals("mroot")
					)
				))
				{
					// ONLY PROCESS ELEMENTS AND NOT WHITE SPACE
					if (reader.NodeType == System.Xml.XmlNodeType.Whitespace)
						continue;

					if (childCount <= 1)
					{
						// THE FIRST CHILD IS THE BASE
						if (childCount == 0)
						{
							// The base is built with the style unchanged.
							baseElement = CreateElement(reader, context);
						}
						else
						{
							// THE SECOND CHILD IS THE INDEX
							Dalronia.Xml.IntegerAttribute levelBackup = Color;
							// Both values are saved so that later siblings and the rest of the
							// document see the original style again.
							Dalronia.Xml.BooleanAttribute baselineBackup = Background;

							// THE INDEX IS NOT ON THE BASE LINE
							context.Style.Background = new Dalronia.Xml.BooleanAttribute(
								context,
								"false"
							);

							// THE INDEX HAS DEEPER LEVEL
							context.Style.Color = new Dalronia.Xml.IntegerAttribute(
								context,
								(Color.Value + 2).ToString()
							);

							// The index is built with Background false and Color raised by two,
							// e.g. Color 1 gives 3.
							indexElement = CreateElement(
								reader,
								context
							);

							// FORMAT REFRESH
							context.Style.Background = baselineBackup;
							context.Style.Color = levelBackup;
						}
						childCount++;
					}
					else
					{
						Context.Log.Warnings.Add(
							new Dalronia.Core.Warning(
								"Too many kids in mroot: unnecessary ignored",
								"Dalronia.MathML",
								Dalronia.Xml.XmlErrorLocation.Create(Context)
								)
							);
						// Built and discarded so the reader skips the whole extra subtree. One
						// warning is logged per extra child.
						CreateElement(
							reader,
							context
						);
					}
				}
			}
			if (baseElement == null || indexElement == null)
			{
				Context.Log.Warnings.Add(
					new Dalronia.Core.Warning(
						"Not enough kids in mroot",
						"Dalronia.MathML",
						MathElement.CreateSource(this)
						)
					);
			}
		}
		/// <summary>
		/// Gets the first value inside this element.
		/// </summary>
		/// <value>
		/// the first expression
		/// </value>
		public MathElement Base
		{
			get
			{
				return baseElement;
			}
		}
		/// <summary>
		/// Gets the second value inside this element.
		/// </summary>
		/// <value>
		/// the second expression
		/// </value>
		public MathElement Index
		{
			get
			{
				return indexElement;
			}
		}
		protected override void BindFields()
		{
			base.BindFields();
			// Overwritten by subclasses such as SquareRootElement after this call.
			elementType = 5;
		}
	}
}
