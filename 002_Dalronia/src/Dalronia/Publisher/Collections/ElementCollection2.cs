/*
 * Creates GraphicsContext objects for the publishing context it was built with and keeps them in
 * creation order, the same order enumeration returns.
 */
using System.Collections;
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Collections
{
	using ProcessOptions = Dalronia.BoundingBox;
	public class ElementCollection2 : IEnumerable<GraphicsContext>
	{
		internal ElementCollection2 (PublishingContext context)
		{
			this.context = context;
		}
		
		private readonly PublishingContext context;
		private readonly List<GraphicsContext> items = new List<GraphicsContext> ();

		public GraphicsContext Add(ProcessOptions bounds)
		{
			// Each item is built from the shared context, the given bounds and a state from
			// context.CreateDefaultState.
			GraphicsContext result = new GraphicsContext (context, bounds, context.CreateDefaultState ());
			items.Add (result);
			return result;
		}
		
		public GraphicsContext Add(double width, double height)
		{
			// Passes 0, 0 ahead of width and height to the ProcessOptions constructor, so boxes
			// from this overload always start there.
			return Add (new ProcessOptions (0,0, width, height));
		}

		#region IEnumerable<GPage> Members

		public IEnumerator<GraphicsContext> GetEnumerator()
		{
			return items.GetEnumerator ();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		#endregion
	}
}
