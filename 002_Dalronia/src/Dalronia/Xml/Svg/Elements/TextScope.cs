/*
 * Nested scopes of the same tag share one definitions table and one text style builder.
 * ApplyConfiguration must run on an enclosing scope before any CategoryBuilder read, because inner
 * scopes borrow the builder by walking up their parents and throw if none has one. During Accept,
 * the outermost scope turns the builder's settings into its base style before it renders.
 */
using System;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.Publisher.Configuration;
using Dalronia.Fonts;
using Dalronia.Text;
using Dalronia.Xml.Layout;

namespace Dalronia.Xml.Svg.Elements
{
	using ElementRule = Dalronia.Xml.QualifiedName;
	using Node = Dalronia.Xml.IXmlNode;
	using NodeStyle = Dalronia.Xml.XmlTree;
	internal class TextScope : ContainerElement
	{
		internal int Depth;

		public Dictionary<string, Element2> Definitions;

		private TextStyle.StyleBuilder styleBuilder;

		private TextScope(ElementRule rule, Node parent, NodeStyle style)
			: base(rule, parent, style)
		{
			// A nested scope with the same tag as its parent writes into the enclosing scope's
			// table, so ids declared at any depth resolve from one dictionary.
			if (parent != null && Dalronia.Utils.Equals(parent.Name.Tag, rule.Tag))
			{
				Definitions = FindTextScope(parent).Definitions;
			}
			else
			{
				Definitions = new Dictionary<string, Element2>();
			}
		}

		public static TextScope FindTextScope(Node parent)
		{
			Node node = parent;
			// The walk starts at the given node itself, so passing a TextScope returns it, and it
			// returns null when no ancestor is one.
			for (; node != null && !(node is TextScope); node = node.Parent)
				;
			return node as TextScope;
		}

		internal static Element2 Create(ElementRule rule, Node parent, NodeStyle style)
		{
			return new TextScope(rule, parent, style);
		}

		public void ApplyConfiguration(ConfigurationItems configuration)
		{
			Set<Geometry.BoxFrame> set = new Set<Geometry.BoxFrame>();
			set.Add(Geometry.Empty);
			Set<Geometry.Data> set2 = new Set<Geometry.Data>();
			set2.Add(Geometry.DefaultBoxData);
			Set<FontFamilyList> set3 = new Set<FontFamilyList>();
			Set<FontDescriptor> set4 = new Set<FontDescriptor>();
			Set<TextStyle> set5 = new Set<TextStyle>();
			FontDescriptor.FontDescriptorBuilder fontBuilder = new FontDescriptor.FontDescriptorBuilder(set4, new FontFamilyList.FontFamilyBuilder(set3));
			Geometry.Data.BoxDataBuilder dataBuilder = new Geometry.Data.BoxDataBuilder(set2, new Geometry.Data(double.NaN, int.MaxValue));
			Geometry.BoxFrame.BoxFrameBuilder frameBuilder = new Geometry.BoxFrame.BoxFrameBuilder(dataBuilder, set, new Geometry.BoxFrame(dataBuilder.BaseData, false));
			// The last argument converts pixels to points: at 96 pixels per inch it is 72 / 96 =
			// 0.75.
			this.styleBuilder = new TextStyle.StyleBuilder(set5, null, frameBuilder, fontBuilder, (PublisherFontSettings)configuration[PageSetting.Margins], 72d / ((GeneralInputOptions)configuration[PageSetting.Spacing]).PixelsPerInch);
			this.styleBuilder.FontDescriptor.Families.Add("Arial");
			this.styleBuilder.FontSize = 10d;
			this.styleBuilder.ExplicitLength = double.NaN;
			this.styleBuilder.FontDescriptor.Size = 100d;
			this.styleBuilder.FontDescriptor.Style = FontStyle.Normal;
			this.styleBuilder.FontDescriptor.Smoothing = FontSmoothing.Normal;
			this.styleBuilder.FontDescriptor.Weight = 400;
			this.styleBuilder.Width = TextDirection.LeftToRight;
			this.styleBuilder.Decoration = TextDecoration.None;
			this.styleBuilder.HasOutline = true;
			this.styleBuilder.IsFlagged = true;
			this.styleBuilder.Variant = TextAlignment2.Start2;
		}

		public TextStyle.StyleBuilder CategoryBuilder
		{
			get
			{
				// The borrowed builder is cached after the first lookup, so later reads skip the
				// parent walk.
				if (styleBuilder == null)
				{
					TextScope scope = FindTextScope(Parent);
					if (scope != null)
					{
						styleBuilder = scope.CategoryBuilder;
					}
					else
					{
						throw new InvalidOperationException("Call method CreateTextCategoryBuilder on root SVG firstly.");
					}
				}
				return styleBuilder;
			}
		}

		public override void Accept(DrawingContext context)
		{
			// The builder is shared by reference, so an Auto flag attribute clears IsFlagged for
			// every scope using it, enclosing ones included.
			if (Attributes[(AttributeKey)context.attributeNames.FlagAttribute].Type == AttributeValueType.Auto)
			{
				CategoryBuilder.IsFlagged = false;
			}
			// Only a scope with no enclosing TextScope does this: its current builder settings
			// become the base style, and then the builder is reset.
			if (FindTextScope(Parent) == null)
			{
				TextStyle textStyle = CategoryBuilder.Create();
				CategoryBuilder.BaseStyle = textStyle;
				CategoryBuilder.Reset();
			}
			context.Begin(this);
			context.ApplyViewBox(context.ComputeBounds());
			context.RenderDefinitions(this);
			context.RenderCurrentChildren();
			context.End(this);
			FinishRender(context);
		}
	}
}
