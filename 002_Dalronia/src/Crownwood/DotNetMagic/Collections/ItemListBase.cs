using System.Collections;
using Ui.Rendering;

namespace Crownwood.DotNetMagic.Painting
{
	/// <summary>
	/// Collection that announces its changes: Clearing and Cleared around Clear, Inserting and
	/// Inserted around an insert, Removing and Removed around a removal, each with the index and
	/// the item.
	/// </summary>
	public class ItemListBase : CollectionBase
	{
		public event ButtonsClearedHandler Clearing;
		public event ButtonsClearedHandler Cleared;
		public event ButtonAddedHandler Inserting;
		public event ButtonAddedHandler Inserted;
		public event ButtonAddedHandler Removing;
		public event ButtonAddedHandler Removed;

		private int suspendCount;

		/// <summary>
		/// Stops raising the events until ResumeEvents is called as often as this was.
		/// </summary>
		public void SuspendEvents()
		{
			suspendCount++;
		}

		public void ResumeEvents()
		{
			if (suspendCount > 0)
				suspendCount--;
		}

		private bool Raising
		{
			get { return suspendCount == 0; }
		}

		protected override void OnClear()
		{
			if (Raising && Clearing != null)
				Clearing();
		}

		protected override void OnClearComplete()
		{
			if (Raising && Cleared != null)
				Cleared();
		}

		protected override void OnInsert(int index, object value)
		{
			if (Raising && Inserting != null)
				Inserting(index, value);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			if (Raising && Inserted != null)
				Inserted(index, value);
		}

		protected override void OnRemove(int index, object value)
		{
			if (Raising && Removing != null)
				Removing(index, value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if (Raising && Removed != null)
				Removed(index, value);
		}
	}
}
