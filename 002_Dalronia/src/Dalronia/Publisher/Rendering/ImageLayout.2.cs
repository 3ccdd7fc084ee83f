/*
 * Processing context that draws into a single form. The first Open creates the form's graphics
 * from the given or default bounds and hands them to the owner. Later calls to Open only raise a
 * nesting level, Restore sets the level back, and Source returns the graphics only at the
 * outermost level.
 */
using Dalronia.Publisher.Layout;

namespace Dalronia.Publisher.Rendering
{
	using ProcessOptions = Dalronia.BoundingBox;
	// Класс для рисвоания изображения
	// Представляет макет документа для размещения тэгов xml
	public class ImageLayout : IProcessingContext
	{
		private ProcessOptions defaultBounds;
		private PublishingContext context;
		private GraphicsContext graphics;
		private Log log;
		private PageBuilder parent;
		/// <summary>
		/// -1 means nothing is open yet; the first Open raises it to 0.
		/// </summary>
		private int level = -1;

		public ImageLayout( ProcessOptions defaultBounds, PublishingContext context, Log log )
		{
			this.defaultBounds = defaultBounds;
			this.context = context;
			this.log = log;
		}

		int IProcessingContext.Open( ProcessOptions bounds, IOwnable owner )
		{
			if ( this.level == -1 )
			{
				if ( bounds == null ) bounds = defaultBounds;
				this.graphics = this.context.Forms.Add( bounds );
				if ( owner != null ) owner.Source = graphics;
			}
			this.level++;
			return level;
		}
		void IProcessingContext.Restore( int level, IOwnable owner )
		{
			// Sets the level to the caller's value; the form graphics are kept.
			this.level = level;
		}
		/// <summary>
		/// Does nothing; the form stays open.
		/// </summary>
		void IProcessingContext.Close( int level )
		{
		}

		GraphicsContext IProcessingContext.Source
		{
			get
			{
				// Nested levels get null, so only the outermost level draws into the form.
				if ( this.level != 0 )
				{
					return null;
				}
				return this.graphics;
			}
		}
		public bool IsSingle
		{
			get
			{
				return true;
			}
		}

		public PublishingContext Factory
		{
			get
			{
				return this.context;
			}
		}

		public Log Log
		{
			get
			{
				return this.log;
			}
		}

		public PageBuilder Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				this.parent = value;
			}
		}
	}
}
