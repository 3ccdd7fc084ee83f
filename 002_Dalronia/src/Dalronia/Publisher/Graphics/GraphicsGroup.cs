/*
 * Groups drawing items under a shared transform, visibility rule, clip region and context. Before
 * output it flattens nested groups and merges adjacent text runs. The constructor takes these four
 * values from a graphics state. Simplify returns the group that should stand in place of this one.
 * MergeInto instead appends the result to a target list, and disposes this group when it is empty
 * or has been replaced by its single inner group. Dispose clears the rule, region and context
 * through Utils.ReleaseAndClear.
 */
using System.Collections.Generic;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Rendering;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Graphics
{
	using IVisibilityRule = Dalronia.Drawing.OptionalContent.IVisibilityFilter;
	using Canvas = Dalronia.Publisher.Rendering.GraphicsContext;
	using SideNames = Dalronia.Formatting.Layout.Direction;
	public class GraphicsGroup : GraphicsElement
	{
		private List<IGraphicsItem> items;
		private Matrix2 transform;
		private IVisibilityRule clip;
		private ClipRegion region;
		private Canvas context;

		internal GraphicsGroup( GraphicsState state )
		{
			this.transform	= state.StartArrow2;
			Utils.ReleaseReference<IVisibilityRule>( this.clip = state.StartDecoration2 );
			Utils.ReleaseReference<ClipRegion>( this.region = state.StartArrowShape2 );
			Utils.ReleaseReference<Canvas>( this.context = state.Pattern );
			this.items	= new List<IGraphicsItem>();
		}

		/// <summary>
		/// Reading the transform, rule, region or context after disposal throws
		/// ObjectDisposedException.
		/// </summary>
		public Matrix2 Transform
		{
			get
			{
				// Проверяем обеъкт на несорванный canvas
				if ( this.disposed )
				{
					throw new System.ObjectDisposedException( "GrGroup" );
				}
				return this.transform;
			}
			internal set
			{
				this.transform	= value;
			}
		}
		public IVisibilityRule Clip
		{
			get
			{
				// Проверяем обеъкт на несорванный canvas
				if ( this.disposed )
				{
					throw new System.ObjectDisposedException( "GrGroup" );
				}
				return this.clip;
			}
		}
		public ClipRegion Region
		{
			get
			{
				// Проверяем обеъкт на несорванный canvas
				if ( this.disposed )
				{
					throw new System.ObjectDisposedException( "GrGroup" );
				}
				return this.region;
			}
			set
			{
				this.region	= value;
			}
		}
		public List<IGraphicsItem> Items
		{
			get
			{
				return this.items;
			}
		}
		public Canvas Context
		{
			get
			{
				// Проверяем обеъкт на несорванный canvas
				if ( this.disposed )
				{
					throw new System.ObjectDisposedException( "GrGroup" );
				}
				return this.context;
			}
			internal set
			{
				this.context = value;
			}
		}

		// Оптимизация групп заменой однотипным соседям на общее значение
		public GraphicsGroup Simplify( PublishingContext publishingContext )
		{
			// An empty group has nothing to simplify and is returned unchanged.
			if ( this.items.Count == 0 )
			{
				return this;
			}

			if ( this.items.Count == 1 )
			{
				// Проверяем вложенную группу с преобразованием
				GraphicsGroup inner = this.items[ 0 ] as GraphicsGroup;
				// A lone nested group is folded into its parent only when neither group has a clip
				// region and the outer group has no mask. This lets the inner group take over the outer
				// transform and rule without changing what is drawn.
				if ( !ReferenceEquals( inner, null ) &&
					Dalronia.Drawing.Graphics.ClipRegion.IsNullOrEmpty( this.region ) &&
					Dalronia.Drawing.Graphics.ClipRegion.IsNullOrEmpty( inner.region ) &&
					ReferenceEquals( this.context, null ) )
				{
					// The inner transform applies first, then the outer one: matrix products do not commute.
					inner.transform = this.transform.Multiply( inner.transform );
					// The outer and inner visibility rules are combined through the publishing
					// context, so the inner group keeps both restrictions.
					inner.clip = publishingContext.Selections.Combine( this.clip, inner.clip );
					inner.region = ClipRegion.Intersect( this.region, inner.region );
					// Clearing the list drops the outer group's link to the inner group, which the
					// caller now uses in its place.
					this.items.Clear();
					return inner;
				}
			}
			else
			{
				// Проверяем последовательные элементы группы на соответствие
				List<IGraphicsItem> merged = new List<IGraphicsItem>();
				// Resetting previous to null after any non-text item means merging only joins text
				// items that sit directly next to each other. For example, [T1, T2, Image, T3],
				// where T1 and T2 match, becomes [T1+T2, Image, T3].
				TextGraphic	previous	= null;
				foreach ( IGraphicsItem item in this.items )
				{
					if ( item is TextGraphic )
					{
						TextGraphic	text	= (TextGraphic)item;
						if ( previous != null &&
							this.CanMergeStyle( previous, text ) && this.IsContiguousText( previous, text ) )
						{
							// The second run is dropped from the output and folded into previous;
							// previous stays the same, so a chain of three matching runs collapses
							// into one.
							this.MergeText( previous, text );
						}
						else
						{
							previous	= text;
							merged.Add( previous );
						}
					}
					else
					{
						merged.Add( item );
						previous	= null;
					}
				}
				// The old list is replaced, not edited, because it was being enumerated while the
				// new one was built.
				this.items	= merged;
			}
			return this;
		}
		// Оптимцизация группы с заменой всех однотипных соседей на группу, принадлежащую соседям
		public void MergeInto( List<IGraphicsItem> target, PublishingContext publishingContext )
		{
			// An empty group is disposed and not added to the target at all.
			if ( this.items.Count == 0 )
			{
				this.Dispose();
				return;
			}

			if ( this.items.Count == 1 )
			{
				// Проверяем вложенную группу с преобразованием
				GraphicsGroup inner = this.items[ 0 ] as GraphicsGroup;
				if ( !ReferenceEquals( inner, null ) &&
					Dalronia.Drawing.Graphics.ClipRegion.IsNullOrEmpty( this.region ) &&
					Dalronia.Drawing.Graphics.ClipRegion.IsNullOrEmpty( inner.region ) &&
					ReferenceEquals( this.context, null ) )
				{
					inner.transform = this.transform.Multiply( inner.transform );
					inner.clip = publishingContext.Selections.Combine( this.clip, inner.clip );
					inner.region = ClipRegion.Intersect( this.region, inner.region );
					// The inner group takes this group's place in the target, and this group is
					// disposed.
					target.Add( inner );
					this.items.Clear();
					this.Dispose();
					return;
				}
			}
			else
			{
				// Проверяем последовательные элементы группы на соответствие
				List<IGraphicsItem> merged = new List<IGraphicsItem>();
				TextGraphic	previous	= null;
				foreach ( IGraphicsItem item in this.items )
				{
					if ( item is TextGraphic )
					{
						TextGraphic	text	= (TextGraphic)item;
						if ( previous != null &&
							this.CanMergeStyle( previous, text ) && this.IsContiguousText( previous, text ) )
						{
							this.MergeText( previous, text );
						}
						else
						{
							previous	= text;
							merged.Add( previous );
						}
					}
					else
					{
						merged.Add( item );
						previous	= null;
					}
				}
				this.items	= merged;
			}
			target.Add( this );
		}
		/// <summary>
		/// Text runs can merge only if they draw alike and the second starts exactly where the
		/// first ends.
		/// </summary>
		private bool CanMergeStyle( TextGraphic first, TextGraphic second )
		{
			// Графические атрибуты
			if ( first.Layout != second.Layout || first.Surface != second.Surface )
			{
				return false;
			}
			// Fill is compared only when the surface uses fill, and stroke only when it uses
			// stroke, so unused paint settings never block a merge.
			if ( ((first.Surface & PenStyle.Fill) != 0) && !first.Fill.Equals( second.Fill ) )
			{
				return false;
			}
			if ( ((first.Surface & PenStyle.Stroke) != 0) && !first.Stroke.Equals( second.Stroke ) )
			{
				return false;
			}

			// Положение элементов
			Side	side	= SideNames.Create( 0, first.Layout ).End;
			Vector	offset	= SideHelper.ToPoint( side, first.Width );
			Matrix2	expected	= first.Transform.Multiply( 1.0, 0.0, 0.0, 1.0, offset.X, offset.Y );
			return expected.Equals( second.Transform, 0.001 );
		}
		/// <summary>
		/// Runs are contiguous when the first text range ends at the same cursor where the second
		/// begins.
		/// </summary>
		private bool IsContiguousText( TextGraphic first, TextGraphic second )
		{
			Dalronia.Text.TextRange	range	= first.Text;
			return range.EndCursor.Equals( second.Text.StartCursor );
		}
		private void MergeText( TextGraphic first, TextGraphic second )
		{
			// The merged range spans from the first run's start to the second run's end, and the
			// widths are added.
			Dalronia.Text.TextRange	range	= new Dalronia.Text.TextRange( first.Text.StartCursor, second.Text.EndCursor );
			first.Text	= range;
			first.Width	+= second.Width;
		}

		public override GraphicsItemKind Kind
		{
			get
			{
				return Dalronia.Publisher.Graphics.GraphicsItemKind.Group;
			}
		}

		/// <summary>
		/// The disposed check stops the members from being released twice; base.Dispose is still
		/// called every time.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && !this.disposed )
			{
				Utils.ReleaseAndClear<IVisibilityRule>( ref this.clip );
				Utils.ReleaseAndClear<ClipRegion>( ref this.region );
				Utils.ReleaseAndClear<Canvas>( ref this.context );
			}
			base.Dispose( disposing );
		}
	}
}
