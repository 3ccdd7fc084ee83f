/*
 * Holds six event-handler attributes, for load, unload, resize, click, mouse-down and mouse-move,
 * as raw string attributes. Each internal field pairs with a read-only property of the same name,
 * and nothing here parses or runs the handler text.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;


	internal class EventHandlerAttributes
	{
		#region member vars
		internal Dalronia.Xml.StringAttribute onLoad;
		internal Dalronia.Xml.StringAttribute onClick;
		internal Dalronia.Xml.StringAttribute onMouseDown;
		internal Dalronia.Xml.StringAttribute onResize;
		internal Dalronia.Xml.StringAttribute onMouseMove;
		internal Dalronia.Xml.StringAttribute onUnload;
		#endregion
		#region propertys
		public Dalronia.Xml.StringAttribute OnLoad 
		{
			get{return this.onLoad;}
		}
		public Dalronia.Xml.StringAttribute OnClick 
		{
			get{return this.onClick;}
		}
		public Dalronia.Xml.StringAttribute OnMouseDown 
		{
			get{return this.onMouseDown;}
		}
		public Dalronia.Xml.StringAttribute OnResize 
		{
			get{return this.onResize;}
		}
		public Dalronia.Xml.StringAttribute OnMouseMove 
		{
			get{return this.onMouseMove;}
		}
		public Dalronia.Xml.StringAttribute OnUnload 
		{
			get{return this.onUnload;}
		}
		#endregion
	}
}
