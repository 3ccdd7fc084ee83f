/*
 * Describes a link into another file named by path, optionally aimed at a PlacementSet inside it
 * and optionally opened in a new window, and tied to an owning page set. Equality and hashing
 * cover all four values, with the location compared through its own Equals.
 */
using System;
using Dalronia.Drawing.Destinations;

namespace Dalronia.Drawing
{
	namespace Navigation
	{
		internal class NamedDestinationAction : DrawingFactory
		{
			private readonly PlacementSet location;

			private readonly bool newWindow;

			private readonly string path;

			private readonly Dalronia.Publisher.Paging.PageSet owner;

			public NamedDestinationAction(PlacementSet location, bool newWindow, string path, Dalronia.Publisher.Paging.PageSet owner)
			{
				this.location = location;
				this.newWindow = newWindow;
				this.path = path;
				this.owner = owner;
			}

			public PlacementSet Payload
			{
				get
				{
					return this.location;
				}
			}

			public bool NewWindow
			{
				get
				{
					return this.newWindow;
				}
			}

			public string Path
			{
				get
				{
					return this.path;
				}
			}

			public Dalronia.Publisher.Paging.PageSet Owner
			{
				get
				{
					return this.owner;
				}
			}

			public bool Equals(NamedDestinationAction obj)
			{
				if (ReferenceEquals(obj, null))
				{
					return false;
				}
				if (ReferenceEquals(obj, this))
				{
					return true;
				}
				return
					object.Equals(this.owner, obj.owner)
					&& this.newWindow == obj.newWindow
					&& this.path == obj.path
					&& object.Equals(this.location, obj.location)
					;
			}

			public override bool Equals(object obj)
			{
				return this.Equals(obj as NamedDestinationAction);
			}

			public override int GetHashCode()
			{
				return

					Dalronia.Utils.GetHashCode(this.owner)
					^ this.path.GetHashCode()
					^ Dalronia.Utils.GetHashCode(this.location)
					^ this.newWindow.GetHashCode()
					;
			}

			/// <summary>
			/// With a location, the path and the location are joined by a hash sign. For example,
			/// path a.pdf and a location printing as intro gives external:a.pdf#intro. Without a
			/// location, only the path follows the prefix.
			/// </summary>
			public override String ToString()
			{
				if (!ReferenceEquals(this.location, null))
				{
					return String.Format("external:{0}#{1}", path, location);
				}
				else
				{
					return String.Format("external:{0}", path);
				}
			}
		}
	}
}
