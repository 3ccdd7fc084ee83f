/*
 * Hit tester contract: pass along the current zone, and remove indicators.
 */
using System.Drawing;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	internal abstract class ZoneHitTester
	{
		public abstract DropZone HitTest(Point mousePos, DropZone current);

		public abstract void ClearZones();
	}
}
