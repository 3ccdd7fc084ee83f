/*
 * Represents a navigation action that jumps to a placement set owned by a page set, exposing that
 * target publicly and through the DrawingFactory payload, with value equality over owner and
 * target.
 */
using Dalronia.Drawing.Destinations;

namespace Dalronia.Drawing.Navigation {
    class GoToAction : DrawingFactory {
        private readonly PlacementSet payload;
        private readonly Dalronia.Publisher.Paging.PageSet owner;

        public GoToAction(PlacementSet payload, Dalronia.Publisher.Paging.PageSet owner) {
            this.payload = payload;
            this.owner = owner;
        }

        public PlacementSet Destination { get { return payload; } }
        /// <summary>
        /// This explicit interface member returns the same object as Destination.
        /// </summary>
        PlacementSet DrawingFactory.Payload { get { return payload; } }
        public Dalronia.Publisher.Paging.PageSet Owner { get { return owner; } }

        public bool Equals(GoToAction other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            // The static Equals treats two null owners as equal.
            return Equals(owner, other.owner) &&  Equals(payload, other.payload);
        }

        public override bool Equals(object obj) {
            // Null or a non-GoToAction object casts to null, so the result is false.
            return Equals(obj as GoToAction);
        }

        public override int GetHashCode() {
            // Equal actions share owner and payload, so they get equal hashes.
            return Utils.GetHashCode(owner) ^ payload.GetHashCode();
        }

        public override string ToString() {
            return string.Format("goto:{0}", payload);
        }
    }
}
