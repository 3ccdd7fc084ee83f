/*
 * Holds the settings for building pages: the data source given at construction, a compact flag,
 * and a list of property bindings that Blocks exposes directly for callers to fill.
 */
using System.Collections.Generic;

namespace Dalronia.Publisher.Layout
{
	public class PageBuilder
	{
		private Dalronia.IO.DataSource source;
		private bool compact;
		private List<PropertyBinding> blocks=new List<PropertyBinding>();
		
		public PageBuilder(Dalronia.IO.DataSource source)
		{
			this.source=source;
		}
		
		public bool IsCompact
		{
			get { return compact; }
			set { compact=value; }
		}
		
		public System.Collections.Generic.List<PropertyBinding> Blocks
		{
			get { return blocks; }
		}
		
		public Dalronia.IO.DataSource Stream{get{return this.source;}}
	}
}
