/*
 * Turns a flow-assignment element into two name lists, one of flow names and one of region names.
 * Built by the nested parser, SetContents requires a non-empty flow-source-list and
 * flow-target-list child. It reads each specifier's reference attribute into a fresh ArrayList and
 * warns on each specifier that lacks one. The element is returned only if both lists end up
 * non-empty. Otherwise it yields null with a warning. The second constructor fills both lists
 * straight from name arrays and has no parent, context or line info.
 */
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ElementName = Dalronia.Xml.PropertyName;
using IElementFactory = Dalronia.Xml.FO.Formatting.ElementHandlerBase;
using System.Collections;
using System.Xml;
using Dalronia.Core;
using Dalronia.Unicode;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
namespace Dalronia.Xml.FO.Core.PageMasters
{
	internal class FlowAssignment : FoElement
	{
		private ICollection regionNames;
		private ICollection flowNames;

		
		/// <summary>
		/// The caller's arrays are stored by reference, not copied, so later changes to them show
		/// through RegionNames and FlowNames.
		/// </summary>
		public FlowAssignment(ElementName[] regionNames, ElementName[] flowNames) : base(XslFoSchema.FlowAssignmentElement, null, null, null)
		{
			this.flowNames = flowNames;
			this.regionNames = regionNames;
		}

		
		/// <summary>
		/// Both name collections stay null until SetContents succeeds or fails past the list
		/// checks.
		/// </summary>
		public FlowAssignment(ElementName name, IXmlElement parent, ElementContext context, IXmlLineInfo lineInfo) : base(name, parent, context, lineInfo)
		{
		}

		
		public ICollection RegionNames
		{
			get
			{
				return this.regionNames;
			}
		}

		public ICollection FlowNames
		{
			get
			{
				return this.flowNames;
			}
		}

		public override IXmlElement SetContents(IAttributeCollection attributes, IList contents, ProgressTracker progress)
		{
			this.contents = contents;
			// A missing list, a null content list and an empty one all give the same warning and a
			// null result, so the element is dropped.
			FoElement sourceList = base[0, XslFoSchema.FlowSourceListElement];
			if (sourceList == null || sourceList.Contents == null || sourceList.Contents.Count == 0)
			{
				progress.Warnings.Add(new Warning("Fo:flow-source-list with at least one fo:flow-name-specifier is required.", "FO", ErrorLocation.Create(this)));
				return null;
			}
			FoElement targetList = base[0, XslFoSchema.FlowTargetListElement];
			if (targetList == null || targetList.Contents == null || targetList.Contents.Count == 0)
			{
				progress.Warnings.Add(new Warning("Fo:flow-target-list with at least one fo:region-name-specifier  is required.", "FO", ErrorLocation.Create(this)));
				return null;
			}
			// A new ArrayList replaces any constructor-supplied array, which the ArrayList casts
			// below depend on.
			this.flowNames = new ArrayList();
			foreach (object obj in sourceList.Contents)
			{
				// Each child is cast directly, so a child that is not an FoElement throws
				// InvalidCastException instead of producing a warning.
				FoElement specifier = (FoElement)obj;
				// A missing or non-ImageMarker reference only warns and skips this specifier; the
				// remaining specifiers are still read.
				ImageMarker reference = specifier[XslFoSchema.FlowNameReferenceAttribute] as ImageMarker;
				if (reference == null)
				{
					progress.Warnings.Add(new Warning("Flow-name-reference required.", "FO", ErrorLocation.Create(specifier)));
				}
				else
				{
					((ArrayList)this.flowNames).Add(reference.Name);
				}
			}
			this.regionNames = new ArrayList();
			foreach (object obj in targetList.Contents)
			{
				FoElement specifier = (FoElement)obj;
				ImageMarker reference = specifier[XslFoSchema.RegionNameReferenceAttribute] as ImageMarker;
				if (reference == null)
				{
					progress.Warnings.Add(new Warning("Region-name-reference required.", "FO", ErrorLocation.Create(specifier)));
				}
				else
				{
					((ArrayList)this.regionNames).Add(reference.Name);
				}
			}
			// Example: a source list with two specifiers, both lacking flow-name-reference, passes
			// the earlier check but leaves flowNames with 0 entries, so the element is still
			// rejected here.
			if (this.regionNames.Count == 0 || this.flowNames.Count == 0)
			{
				progress.Warnings.Add(new Warning("Empty flow-assignment element", "FO", ErrorLocation.Create(this)));
				return null;
			}
			return this;
		}

		
		public static IElementFactory Parser
		{
			get
			{
				// A new parser instance is created on every access.
				return new FlowAssignment.FlowAssignmentParser();
			}
		}

		private class FlowAssignmentParser : IElementFactory
		{
			
			FoElement IElementFactory.Parse(ElementName name, XmlReader reader, FoFactory factory, FoElement parent, ElementContext context, IXmlLineInfo lineInfo)
			{
				return factory.ParseElementContent(new FlowAssignment(name, parent, context, lineInfo), parent, null) as FoElement;
			}

			/// <summary>
			/// Flow assignments take no part in layout: no box, no cursor, no unit kind, and
			/// neither block nor inline level.
			/// </summary>
			AlignmentContext IElementFactory.CreateBox(FoElement element, AlignmentContext alignment, LayoutState state)
			{
				return null;
			}

			ContentCursor IElementFactory.CreateCursor(FoElement element, ContentCursor cursor, LayoutState state)
			{
				return null;
			}

			UnitKind IElementFactory.GetUnitKind(FoElement element)
			{
				return UnitKind.None;
			}

			bool IElementFactory.IsBlockLevel(FoElement element)
			{
				return false;
			}

			bool IElementFactory.IsInlineLevel(FoElement element)
			{
				return false;
			}

			ElementName IElementFactory.ElementName
			{
				get
				{
					return XslFoSchema.FlowAssignmentElement;
				}
			}
		}
	}
}
