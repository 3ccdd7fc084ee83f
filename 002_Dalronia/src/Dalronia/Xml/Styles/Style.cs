/*
 * Computes an element's background style from the attributes of an XML node and keeps one shared
 * instance for each distinct result. Style holds a background color, a repeat mode, an origin and
 * a list of per-layer values. ElementStyleBuilder is a mutable Style. Apply sends each recognised
 * attribute to a Parse method, and that method writes values through priority-checked setters,
 * either on the builder or on a layer builder reached through the indexer. After all attributes
 * are read, shorter per-layer lists are repeated to fill every layer. Create then looks the result
 * up in a shared reference-counted set and resets the builder to its base style, so the next call
 * to Apply starts clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.IO;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Styles
{
	using XmlAttribute = Dalronia.Xml.IAttribute;
	using AttributeKey = Dalronia.Xml.AttributeFactory;
	using XmlNode = Dalronia.Xml.IXmlNode;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using UriAttribute = Dalronia.Xml.Attributes.CssUrlAttribute;
	using Color2 = Dalronia.Drawing.Colors.ColorValue;
	using DeviceCMYK = Dalronia.Drawing.Colors.DeviceCmykColorSpace;
	using BackgroundRepeat = Dalronia.Xml.Styles.BackgroundRepeatMode;
	using BackgroundOrigin = Dalronia.Xml.Css.Region2;
	using BackgroundClip = Dalronia.Xml.Css.Region2;
	using GroupAttribute = Dalronia.Xml.Attributes.ListValue;
	using NamedValue = Dalronia.Xml.Css.Attributes.FunctionAttribute;
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using LengthUnit = Dalronia.Xml.Attributes.AttributeKind;
	using InputSource = Dalronia.IO.Resource;
	/// <summary>
	/// Equality is by value over color, repeat, origin and layers, so two Style objects built
	/// separately can match one another in a Set.
	/// </summary>
	internal class Style : IEquatable<Style>
	{
		/// <summary>
		/// A null list means the style has no layers: LayerCount reports 0 and the indexer returns
		/// null.
		/// </summary>
		private List<StyleLayer> layers;
		private Color2 color = null;
		private BackgroundRepeat repeat = BackgroundRepeat.Tile;
		private BackgroundOrigin origin = BackgroundOrigin.Border;

		/// <summary>
		/// Copy constructor. Create uses it to snapshot the builder, and ElementStyleBuilder's
		/// constructor uses it to start from the base style.
		/// </summary>
		private Style(Style style)
		{
			this.Set(style);
		}

		/// <summary>
		/// A null source returns at once and changes nothing. Otherwise the existing layer objects
		/// are reused in place: extra layers are trimmed, shared positions are overwritten through
		/// StyleLayer.Set, and missing positions are appended as new StyleLayer copies. A source
		/// with null layers makes this style's layers null as well.
		/// </summary>
		private void Set(Style style)
		{
			if (style == null)
			{
				return;
			}
			color = style.color;
			repeat = style.repeat;
			origin = style.origin;
			if (style.layers != null)
			{
				if (layers == null)
				{
					layers = new List<StyleLayer>();
				}

				if (layers.Count > style.layers.Count)
				{
					layers.RemoveRange(style.layers.Count, layers.Count - style.layers.Count);
				}

				for (int i = 0; i < style.layers.Count; i++)
				{
					if (i < layers.Count)
					{
						layers[i].Set(style.layers[i]);
					}
					else
					{
						layers.Add(new StyleLayer(style.layers[i]));
					}
				}
			}
			else
			{
				layers = null;
			}
		}

		#region //Properties

		public Color2 Color
		{
			get { return color; }
		}

		public BackgroundRepeat Repeat
		{
			get { return repeat; }
		}

		public BackgroundOrigin Origin
		{
			get { return origin; }
		}

		public StyleLayer this[int index]
		{
			get
			{
				// Past the end of the list, or with no layers at all, this returns null rather
				// than throwing.
				return layers != null && index < layers.Count ? layers[index] : null;
			}
		}

		public int LayerCount
		{
			get
			{
				return layers != null ? layers.Count : 0;
			}
		}

		#endregion

		#region //IEquatable members

		public override bool Equals(object obj)
		{
			return this.Equals(obj as Style);
		}

		public override int GetHashCode()
		{
			// Layer hashes are summed, so the result does not depend on layer order. A null layer
			// list adds 0, the same as an empty list.
			return (359 * Utils.GetHashCode((object)color) + repeat.GetHashCode()) * 359 + origin.GetHashCode() + GetHashCodeItems();
		}

		private int GetHashCodeItems()
		{
			if (layers == null)
			{
				return 0;
			}
			int result = 0;
			foreach (StyleLayer layer in layers)
			{
				result += layer.GetHashCode();
			}
			return result;
		}

		public bool Equals(Style other)
		{
			// A null argument gives false. Layers are compared as whole lists through
			// Utils.Equals.
			return other != null &&
				Utils.Equals<Color2>(color, other.color) &&
				repeat == other.repeat &&
				origin == other.origin &&
				Utils.Equals<StyleLayer>(layers, other.layers);
		}

		#endregion

		#region //Class Style.ElementStyleBuilder

		/// <summary>
		/// A mutable Style that collects values for one element. Each value is accepted only when
		/// its priority is at least the priority of the value already stored for that property.
		/// </summary>
		public class ElementStyleBuilder : Style
		{
			/// <summary>
			/// Pool of finished styles shared between builders. Each entry carries a use count that
			/// Create increments.
			/// </summary>
			private readonly Set<Style> set;
			/// <summary>
			/// Values restored by Reset, and the source for the repeat fallback in ParseRepeat.
			/// </summary>
			private Style baseStyle = null;
			private readonly Set<StyleLayer> layerSet;
			/// <summary>
			/// Template for new layer builders, and the source of the default width, height and
			/// proportional values in ParseSize.
			/// </summary>
			private readonly StyleLayer defaultLayer;
			private int colorPriority = 0;
			private int repeatPriority = 0;
			private int originPriority = 0;
			/// <summary>
			/// Number of layers touched through the indexer since the last Reset. Create and the
			/// cycling in Apply use only this many layers.
			/// </summary>
			private int layerCount = 0;
			/// <summary>
			/// The node and the key of the attribute being parsed. They are kept only so OnError
			/// can report them.
			/// </summary>
			private XmlNode node = null;
			private AttributeKey attributeKey = null;
			private readonly List<StyleLayer.StyleLayerBuilder> layerBuilders = new List<StyleLayer.StyleLayerBuilder>();

			/// <summary>
			/// Null arguments are replaced with fresh empty objects. The base constructor copies
			/// baseStyle's values into this builder.
			/// </summary>
			public ElementStyleBuilder(Style baseStyle, Set<Style> set, StyleLayer defaultLayer, Set<StyleLayer> layerSet) : base(baseStyle)
			{
				this.baseStyle = baseStyle;
				this.set = set ?? new Set<Style>();
				this.defaultLayer = defaultLayer ?? new StyleLayer(null);
				this.layerSet = layerSet ?? new Set<StyleLayer>();
			}

			public void SetColor(Color2 color, int priority)
			{
				// Equal priority overwrites, so of two attributes at the same priority the later
				// one wins. For example, once attribute 46 stores a color at priority 3, attribute
				// 62 at priority 0 is ignored. If attribute 62 comes first, 46 still replaces it.
				if (priority < colorPriority)
				{
					return;
				}
				this.color = color;
				colorPriority = priority;
			}

			public void SetRepeat(BackgroundRepeat repeat, int priority)
			{
				if (priority < repeatPriority)
				{
					return;
				}
				this.repeat = repeat;
				repeatPriority = priority;
			}

			public void SetOrigin(BackgroundOrigin origin, int priority)
			{
				if (priority < originPriority)
				{
					return;
				}
				this.origin = origin;
				originPriority = priority;
			}

			public StyleLayer.StyleLayerBuilder this[int index]
			{
				get
				{
					// Index -1 means a single value that is not part of a list, and it goes to the
					// first layer.
					if (index == -1)
					{
						index = 0;
					}
					if (this.layers == null)
					{
						this.layers = new List<StyleLayer>();
					}
					// Layer builders and layers grow lazily. On a fresh builder, index 2 creates
					// three builders, appends all three to layers and sets layerCount to 3.
					while (index >= layerBuilders.Count)
					{
						layerBuilders.Add(new StyleLayer.StyleLayerBuilder(defaultLayer, layerSet));
					}
					while (index >= this.layers.Count)
					{
						this.layers.Add(layerBuilders[this.layers.Count]);
					}
					layerCount = System.Math.Max(layerCount, index + 1);
					return layerBuilders[index];
				}
			}

			/// <summary>
			/// The new base takes effect only at the next Reset, which includes the Reset inside
			/// Create.
			/// </summary>
			public void SetBaseStyle(Style style)
			{
				baseStyle = style;
			}

			public void Reset()
			{
				// Restores the base values first. The priorities are cleared after that, so the
				// next Apply can set every property again starting from priority 0.
				this.Set(baseStyle);
				colorPriority = 0;
				repeatPriority = 0;
				layerCount = 0;
				originPriority = 0;
				foreach (StyleLayer.StyleLayerBuilder item in layerBuilders)
				{
					item.Reset();
				}
			}

			public Style Create()
			{
				// The lookup hashes the builder's current state while its layers are still
				// builders.
				int hashCode = set.GetHashCode(this);
				int index = set.FindEntry(this, hashCode);
				// On a miss, the first layerCount layer builders are replaced in place by their
				// created layers. The builder is then copied into a new Style, which enters the
				// set with a count of 1.
				if (index == -1)
				{
					Style created;
					if (layerCount != 0)
					{
						for (int i = 0; i < layerCount; ++i)
						{
							layers[i] = ((StyleLayer.StyleLayerBuilder)layers[i]).Create();
						}
					}
					set.AddEntry(hashCode, created = new Style(this), 1);
					this.Reset();
					return created;
				}
				else
				{
					// On a hit, the count goes up and the existing instance is returned, so equal
					// styles share one object. Both paths reset the builder.
					this.Reset();
					set.Entries[index].value++;
					return set.Entries[index].Key;
				}
			}

			public bool Apply(XmlNode node)
			{
				// Nodes without Depth bit 1 set, or without attributes, leave the builder
				// unchanged and return false.
				if (node == null || node.Attributes == null || (node.Depth & 1) == 0)
				{
					return false;
				}
				this.node = node;
				// Each attribute is dispatched by its key Id, and Ids not listed here are ignored.
				// The value comes from the key's GetValue for this node.
				foreach (KeyValuePair<AttributeKey, XmlAttribute> pair in node.Attributes)
				{
					AttributeKey key;
					this.attributeKey = key = pair.Key;
					switch (key.Id)
					{
					case 46:
						// Single-property attributes use priority 3, so they beat the combined
						// attribute (priority 1) and the position pair (priority 2), whatever
						// order they appear in.
						this.ParseColor(this.attributeKey.GetValue(node, pair.Value), 3);
						break;
					// HTML bgcolor is a presentational hint: priority 0, so any CSS background
					// (the combined attribute too) overrides it.
					case 62:
						this.ParseColor(this.attributeKey.GetValue(node, pair.Value), 0);
						break;
					case 47:
						// An index of -1 lets a list value spread over layers 0, 1, 2 and so on,
						// while a single value goes to layer 0.
						this.ParseImage(this.attributeKey.GetValue(node, pair.Value), -1, 3);
						break;
					case 378:
						this.ParseAlignment(this.attributeKey.GetValue(node, pair.Value), -1, 3);
						break;
					case 45:
						this.ParseAttachment(this.attributeKey.GetValue(node, pair.Value), -1, 3);
						break;
					case 48:
						// Priority 2 keeps the combined position below the separate X and Y
						// attributes (priority 3), so those attributes override it in either
						// order.
						this.ParsePosition(this.attributeKey.GetValue(node, pair.Value), -1, 2);
						break;
					case 49:
						this.ParsePositionX(this.attributeKey.GetValue(node, pair.Value), -1, 3);
						break;
					case 50:
						this.ParsePositionY(this.attributeKey.GetValue(node, pair.Value), -1, 3);
						break;
					case 892:
						this.ParseClip(this.attributeKey.GetValue(node, pair.Value), -1, 3);
						break;
					case 893:
						this.ParseLayerOrigin(this.attributeKey.GetValue(node, pair.Value), -1, 3);
						break;
					case 894:
						this.ParseSize(this.attributeKey.GetValue(node, pair.Value), -1, 3);
						break;
					case 51:
						// Repeat belongs to the style as a whole, not to each layer, so it takes
						// no index.
						this.ParseRepeat(this.attributeKey.GetValue(node, pair.Value), 3);
						break;
					case 44:
						this.ParseComposite(this.attributeKey.GetValue(node, pair.Value), -1, 1);
						break;
					}
				}
				// For each property, the last layer that has a value is found. The layers after it
				// are filled by cycling through the layers before it, using j % (i + 1). For
				// example, with images on layers 0 and 1 and layerCount 4, layer 2 copies layer 0
				// and layer 3 copies layer 1. A property with no value on any layer is left alone.
				if (layerCount > 1)
				{
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].ImageCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								// The source layer's count is passed as the second argument, in
								// the position where the Parse methods pass a priority.
								this[j].SetImage(this[j % (i + 1)].Image, this[j % (i + 1)].ImageCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].WidthCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetWidth(this[j % (i + 1)].Width, this[j % (i + 1)].WidthCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].HeightCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetHeight(this[j % (i + 1)].Height, this[j % (i + 1)].HeightCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].HorizontalAlignmentCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetHorizontalAlignment(this[j % (i + 1)].HorizontalAlignment, this[j % (i + 1)].HorizontalAlignmentCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].VerticalAlignmentCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetVerticalAlignment(this[j % (i + 1)].VerticalAlignment, this[j % (i + 1)].VerticalAlignmentCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].PositionXCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetPositionX(this[j % (i + 1)].PositionX, this[j % (i + 1)].PositionXCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].PositionYCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetPositionY(this[j % (i + 1)].PositionY, this[j % (i + 1)].PositionYCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].AttachmentCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetAttachment(this[j % (i + 1)].Attachment, this[j % (i + 1)].AttachmentCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].ClipCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetClip(this[j % (i + 1)].Clip, this[j % (i + 1)].ClipCount);
							}
							break;
						}
					}
					for (int i = layerCount - 1; i >= 0; --i)
					{
						if (this[i].OriginCount != 0)
						{
							for (int j = i + 1; j < layerCount; ++j)
							{
								this[j].SetOrigin(this[j % (i + 1)].Origin, this[j % (i + 1)].OriginCount);
							}
							break;
						}
					}
				}
				return true;
			}

			#region //Event AttributeResolved

			/// <summary>
			/// Reports the value that could not be used, along with the current node and key. With
			/// no handler the value is dropped, and parsing moves on to the next attribute.
			/// </summary>
			private void OnError(XmlAttribute attr)
			{
				AttributeResolvedHandler handler = AttributeResolved;
				if (handler != null)
				{
					handler(this.node, this.attributeKey, attr);
				}
			}

			public event AttributeResolvedHandler AttributeResolved;

			#endregion

			#region //Parsing methods

			private void ParseColor(XmlAttribute expression, int priority)
			{
				if (expression != null)
				{
					switch (expression.Type)
					{
					// Type -4 carries a ready-made color. Type -5 is a list whose second item is a
					// function. Function names CMYK and Grayscale build a color in that color
					// space from the function's arguments, and any other name is ignored without
					// raising an error.
					case -4:
						this.SetColor(((ColorAttribute)expression).Color, priority);
						break;
					case -5:
						ListAttribute list = (ListAttribute)expression;
						NamedValue value = (object)list.Items[1] as NamedValue;
						if (value.Name.Value == "CMYK")
						{
							this.SetColor(new Color2(DeviceCMYK.Instance, value.Arguments.ToArray()), priority);
						}
						else if (value.Name.Value == "Grayscale")
						{
							this.SetColor(new Color2(DeviceGray.Instance, value.Arguments.ToArray()), priority);
						}
						break;
					default:
						OnError(expression);
						break;
					}
				}
				else
				{
					// A null value clears the color at the given priority.
					this.SetColor(null, priority);
				}
			}

			private void ParseImage(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					switch (expression.Type)
					{
						// Type -2 is stored as text. Type 1 clears the image. Type -7 is a URL
						// resolved against its base URI, and the OriginalString of the result is
						// kept.
						case -2:
							this[index].SetImage(expression.ToString(), priority);
							break;
						case 1:
							this[index].SetImage(null, priority);
							break;
						case -7:
							UriAttribute reference = (UriAttribute)expression;
							string href = InputSource.ResolveUri(reference.Value, reference.BaseUri).OriginalString;
							this[index].SetImage(href, priority);
							break;
						case -5:
							// A list is expanded only at the top level: item i goes to layer i. A
							// list nested inside a list raises an error instead.
							if (index == -1)
							{
								ListAttribute list = (ListAttribute)expression;
								for (int i = 0; i < list.Items.Count; ++i)
								{
									ParseImage(list.Items[i], i, priority);
								}
							}
							else
							{
								OnError(expression);
							}
							break;
						default:
							OnError(expression);
							break;
					}
				}
				else
				{
					this[index].SetImage(null, priority);
				}
			}

			private void ParseAlignment(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					switch (expression.Type)
					{
						case 1:
							// Single keywords set both axes at once. The group form sets each axis
							// separately, and an item with any other type leaves its axis
							// unchanged without raising an error.
							this[index].SetAlignment(BackgroundPositionKeyword.Start, BackgroundPositionKeyword.Start, priority);
							break;
						case 6:
							this[index].SetAlignment(BackgroundPositionKeyword.Start, BackgroundPositionKeyword.Center, priority);
							break;
						case 5:
							this[index].SetAlignment(BackgroundPositionKeyword.Center, BackgroundPositionKeyword.Start, priority);
							break;
						case 2:
							this[index].SetAlignment(BackgroundPositionKeyword.Center, BackgroundPositionKeyword.Center, priority);
							break;
						case -6:
							GroupAttribute group = (GroupAttribute)expression;
							if (group.Items.Count != 2)
							{
								OnError(expression);
								break;
							}
							switch (group.Items[0].Type)
							{
								case 1:
									this[index].SetHorizontalAlignment(BackgroundPositionKeyword.Start, priority);
									break;
								case 2:
									this[index].SetHorizontalAlignment(BackgroundPositionKeyword.Center, priority);
									break;
								case 3:
									this[index].SetHorizontalAlignment(BackgroundPositionKeyword.End, priority);
									break;
							}
							switch (group.Items[1].Type)
							{
								case 1:
									this[index].SetVerticalAlignment(BackgroundPositionKeyword.Start, priority);
									break;
								case 2:
									this[index].SetVerticalAlignment(BackgroundPositionKeyword.Center, priority);
									break;
								case 3:
									this[index].SetVerticalAlignment(BackgroundPositionKeyword.End, priority);
									break;
							}
							break;
						case -5:
							if (index == -1)
							{
								ListAttribute list = (ListAttribute)expression;
								for (int i = 0; i < list.Items.Count; ++i)
								{
									ParseAlignment(list.Items[i], i, priority);
								}
							}
							else
							{
								OnError(expression);
							}
							break;
						default:
							OnError(expression);
							break;
					}
				}
				else
				{
					// A null value resets the layer to center, center.
					this[index].SetAlignment(BackgroundPositionKeyword.Center, BackgroundPositionKeyword.Center, priority);
				}
			}

			private void ParseAttachment(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					if (expression.Type == -5 && index == -1)
					{
						ListAttribute list = (ListAttribute)expression;
						for (int i = 0; i < list.Items.Count; ++i)
						{
							ParseAttachment(list.Items[i], i, priority);
						}
					}
					else if (expression.Type > 0)
					{
						// A positive type code is cast directly to the enumeration, so the
						// enumeration values must equal the attribute type codes. ParseClip,
						// ParseLayerOrigin and ParseRepeat rely on the same rule.
						this[index].SetAttachment((BackgroundAttachment)expression.Type, priority);
					}
					else
					{
						OnError(expression);
					}
				}
				else
				{
					// A null value falls back to Scroll. ParseClip and ParseLayerOrigin fall back
					// to Border in the same way.
					this[index].SetAttachment(BackgroundAttachment.Scroll, priority);
				}
			}

			private void ParsePosition(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					switch (expression.Type)
					{
						case -6:
							GroupAttribute group = (GroupAttribute)expression;
							// A pair is split into X and then Y. Any other group size raises an
							// error.
							if (group.Items.Count == 2)
							{
								ParsePositionX(group.Items[0], index, priority);
								ParsePositionY(group.Items[1], index, priority);
							}
							else
							{
								OnError(expression);
							}
							break;
						case -5:
							if (index == -1)
							{
								ListAttribute list = (ListAttribute)expression;
								for (int i = 0; i < list.Items.Count; ++i)
								{
									ParsePosition(list.Items[i], i, priority);
								}
							}
							else
							{
								OnError(expression);
							}
							break;
						default:
							OnError(expression);
							break;
					}
				}
				else
				{
					// A null value clears both axes at the given priority.
					this[index].SetPositionX(null, priority);
					this[index].SetPositionY(null, priority);
				}
			}

			private void ParsePositionX(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					switch (expression.Type)
					{
						// Keywords 1, 2 and 3 become 0%, 50% and 100%. For example, type 2 stores
						// a length of 50 with the Percent unit, and a type -1 length is stored
						// unchanged.
						case 1:
							this[index].SetPositionX(new LengthValue(0d, LengthUnit.Percent), priority);
							break;
						case 2:
							this[index].SetPositionX(new LengthValue(50d, LengthUnit.Percent), priority);
							break;
						case 3:
							this[index].SetPositionX(new LengthValue(100d, LengthUnit.Percent), priority);
							break;
						case -1:
							this[index].SetPositionX((LengthAttribute)expression, priority);
							break;
						default:
							OnError(expression);
							break;
					}
				}
				else
				{
					this[index].SetPositionX(null, priority);
				}
			}

			private void ParsePositionY(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					switch (expression.Type)
					{
						// The same mapping as ParsePositionX, applied to the vertical axis.
						case 1:
							this[index].SetPositionY(new LengthValue(0d, LengthUnit.Percent), priority);
							break;
						case 2:
							this[index].SetPositionY(new LengthValue(50d, LengthUnit.Percent), priority);
							break;
						case 3:
							this[index].SetPositionY(new LengthValue(100d, LengthUnit.Percent), priority);
							break;
						case -1:
							this[index].SetPositionY((LengthAttribute)expression, priority);
							break;
						default:
							OnError(expression);
							break;
					}
				}
				else
				{
					this[index].SetPositionY(null, priority);
				}
			}

			private void ParseClip(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					if (expression.Type == -5 && index == -1)
					{
						ListAttribute list = (ListAttribute)expression;
						for (int i = 0; i < list.Items.Count; ++i)
						{
							ParseClip(list.Items[i], i, priority);
						}
					}
					else if (expression.Type > 0)
					{
						this[index].SetClip((BackgroundClip)expression.Type, priority);
					}
					else
					{
						OnError(expression);
					}
				}
				else
				{
					this[index].SetClip(BackgroundClip.Border, priority);
				}
			}

			private void ParseLayerOrigin(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					if (expression.Type == -5 && index == -1)
					{
						ListAttribute list = (ListAttribute)expression;
						for (int i = 0; i < list.Items.Count; ++i)
						{
							ParseLayerOrigin(list.Items[i], i, priority);
						}
					}
					else if (expression.Type > 0)
					{
						this[index].SetOrigin((BackgroundOrigin)expression.Type, priority);
					}
					else
					{
						OnError(expression);
					}
				}
				else
				{
					this[index].SetOrigin(BackgroundOrigin.Border, priority);
				}
			}

			private void ParseSize(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					switch (expression.Type)
					{
						case -6:
							GroupAttribute group = (GroupAttribute)expression;
							// The group must have exactly three items: width, height and the
							// proportional flag. A null item falls back to defaultLayer's value.
							// An item of type 1 stores a null width or height.
							if (group.Items.Count == 3)
							{
								XmlAttribute item;
								if ((item = group.Items[0]) != null)
								{
									switch (item.Type)
									{
										case 1:
											this[index].SetWidth(null, priority);
											break;
										case -1:
											this[index].SetWidth((LengthAttribute)item, priority);
											break;
										default:
											// The error reports the whole group, not only the item
											// that failed.
											OnError(expression);
											break;
									}
								}
								else
								{
									this[index].SetWidth(defaultLayer.Width, priority);
								}

								if ((item = group.Items[1]) != null)
								{
									switch (item.Type)
									{
										case 1:
											this[index].SetHeight(null, priority);
											break;
										case -1:
											this[index].SetHeight((LengthAttribute)item, priority);
											break;
										default:
											OnError(expression);
											break;
									}
								}
								else
								{
									this[index].SetHeight(defaultLayer.Height, priority);
								}

								if ((item = group.Items[2]) != null)
								{
									// Only type 2 turns the proportional flag on; any other
									// non-null type turns it off.
									if (item.Type == 2)
									{
										this[index].SetProportional(true, priority);
									}
									else
									{
										this[index].SetProportional(false, priority);
									}
								}
								else
								{
									this[index].SetProportional(defaultLayer.Proportional, priority);
								}
							}
							else
							{
								OnError(expression);
							}
							break;
						case -5:
							if (index == -1)
							{
								ListAttribute list = (ListAttribute)expression;
								for (int i = 0; i < list.Items.Count; ++i)
								{
									ParseSize(list.Items[i], i, priority);
								}
							}
							else
							{
								OnError(expression);
							}
							break;
						default:
							OnError(expression);
							break;
					}
				}
				else
				{
					// A null value restores all three size values from defaultLayer.
					this[index].SetWidth(defaultLayer.Width, priority);
					this[index].SetHeight(defaultLayer.Height, priority);
					this[index].SetProportional(defaultLayer.Proportional, priority);
				}
			}

			private void ParseRepeat(XmlAttribute expression, int priority)
			{
				if (expression != null)
				{
					if (expression.Type > 0)
					{
						SetRepeat((BackgroundRepeat)expression.Type, priority);
					}
					else
					{
						OnError(expression);
					}
				}
				else
				{
					// A null value restores the base style's repeat mode at the given priority.
					SetRepeat(baseStyle.repeat, priority);
				}
			}

			private void ParseComposite(XmlAttribute expression, int index, int priority)
			{
				if (expression != null)
				{
					switch (expression.Type)
					{
						case -6:
							GroupAttribute group = (GroupAttribute)expression;
							// The eight items are read in a fixed order. The color goes to the
							// style, and the other seven go to the layer at the index. In a list,
							// each item sets the color at the same priority, so the color of the
							// last item wins.
							if (group.Items.Count == 8)
							{
								ParseColor(group.Items[0], priority);
								ParseImage(group.Items[1], index, priority);
								ParseAlignment(group.Items[2], index, priority);
								ParsePosition(group.Items[3], index, priority);
								ParseSize(group.Items[4], index, priority);
								ParseAttachment(group.Items[5], index, priority);
								ParseClip(group.Items[6], index, priority);
								ParseLayerOrigin(group.Items[7], index, priority);
							}
							else
							{
								OnError(expression);
							}
							break;
						case -5:
							// A null combined value does nothing at all, unlike the
							// single-property parsers, which reset their property.
							if (index == -1)
							{
								ListAttribute list = (ListAttribute)expression;
								for (int i = 0; i < list.Items.Count; ++i)
								{
									ParseComposite(list.Items[i], i, priority);
								}
							}
							else
							{
								OnError(expression);
							}
							break;
						default:
							OnError(expression);
							break;
					}
				}
			}
			#endregion
		}

		#endregion
	}
}
