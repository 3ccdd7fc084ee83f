/*
 * Holds, for one named region, the box computed for it, the page bounds it lies on and the element
 * it came from. ComputedPageLayout creates one per region, and only the constructor assigns the
 * fields.
 */
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using Dalronia.Xml.ElementTree;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Formatting.Elements;

namespace Dalronia.Xml.FO.Core.PageMasters
{
	internal class RegionPlacement
	{
		FoElement source;
		PropertyName name;
		FlowBox area;
		FlowBox page;

		public RegionPlacement( PropertyName regionName, FlowBox regionArea, FlowBox pageArea, FoElement sourceElement )
		{
			name = regionName;
			area = regionArea;
			page = pageArea;
			source = sourceElement;
		}

		public FoElement Source
		{
			get { return source; }
		}

		public PropertyName Name
		{
			get { return name; }
		}

		public FlowBox Area
		{
			get { return area; }
		}

		public FlowBox Page
		{
			get { return page; }
		}
	}
}
