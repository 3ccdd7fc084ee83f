/*
 * Immutable description of one drop target: two screen rectangles, the page it refers to and the
 * action to take on drop. Feedback handlers draw HitBounds. All values are fixed in the
 * constructor.
 */
using System;
using System.Drawing;

namespace Ui.Controls
{
	internal class DropZone
	{
		public enum DropAction
		{
			Center,
			DockLeft,
			DockRight,
			DockTop,
			DockBottom,
			SplitLeft,
			SplitRight,
			SplitTop,
			SplitBottom
		}

		// Instance fields
		private Rectangle screenBounds;
		private Rectangle hitBounds;
		private TabLeaf page;
		private DropAction action;
	
		public DropZone(Rectangle screenBounds, Rectangle hitBounds, TabLeaf page, DropAction action)
		{
			// Save state
			this.screenBounds = screenBounds;
			this.hitBounds = hitBounds;
			this.page = page;
			this.action = action;
		}

		public Rectangle ScreenBounds 
		{
			get {return screenBounds;}
		}

		public Rectangle HitBounds 
		{
			get {return hitBounds;}
		}

		public TabLeaf Page 
		{
			get {return page;}
		}

		public DropAction Action 
		{
			get {return action;}
		}
	}
}
