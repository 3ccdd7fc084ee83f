using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dalronia.Drawing.Graphics
{
    /// <summary>
    /// Clipping object
    /// </summary>
    public class ClipRegion : ICloneable<ClipRegion>, ICloneable
    {
        #region Properties
        /// <summary>
        /// Gets the collection of clipping paths
        /// </summary>
        public List<ClipPath<double>> Items
        {
            get { return items; }
        }
        #endregion

        #region Methods

        #region Static

        /// <summary>
        /// Adds new clipping path
        /// </summary>
        /// <param name="region">Clipping object, created if null</param>
        /// <param name="path">Clipping path</param>
        public static bool Intersect(ref ClipRegion region, ClipPath<double> path)
        {
            // A null path leaves the region untouched, even a null one, and reports false.
            if (path == null)
                return false;

            // A null region starts from NullRegion, so the first path creates it and the caller's
            // variable is replaced through ref.
            if (region == null)
            {
                region = new ClipRegion();
                region.items.Add(path);
                return true;
            }

            region.items.Add(path);
            return true;
        }

        /// <summary>
        /// Intersects clipping objects
        /// </summary>
        /// <param name="first">This object</param>
        /// <param name="second">Other object</param>
        /// <returns>A new clipping object</returns>
        public static ClipRegion Intersect(ClipRegion first, ClipRegion second)
        {
            // An empty or null first gives back second itself, not a copy, so a later
            // Intersect(ref ...) on the result also adds paths to second. If both are null, the
            // result is null.
            if (IsNullOrEmpty(first))
                return second;
            if (IsNullOrEmpty(second))
                return first;

            // Copying first keeps both inputs unchanged. Only the list is new; the paths in it are
            // shared with both inputs.
            ClipRegion result = first.Clone();
            result.items.AddRange(second.items);
            return result;
        }

        /// <summary>
        /// Returns the null clipping object
        /// </summary>
        /// <returns>Null</returns>
        public static ClipRegion NullRegion()
        {
            return null;
        }

        /// <summary>
        /// Checks if the clipping object is empty
        /// </summary>
        /// <param name="region">Clipping object</param>
        /// <returns>True if the object is empty</returns>
        public static bool IsEmpty(ClipRegion region)
        {
            // Unlike IsNullOrEmpty, this throws NullReferenceException for a null region.
            return region.items.Count == 0;
        }

        /// <summary>
        /// Checks if the clipping object is null or empty
        /// </summary>
        /// <param name="region">Clipping object</param>
        /// <returns>True if the object is null or empty</returns>
        public static bool IsNullOrEmpty(ClipRegion region)
        {
            return region == null || region.items.Count == 0;
        }

        #endregion

        #region Interface ICloneable<ClipRegion>

        public ClipRegion Clone()
        {
            ClipRegion result = new ClipRegion();
            // This is a shallow copy: the same ClipPath instances end up in both lists.
            result.items.AddRange(items);
            return result;
        }


        #endregion

        /// <summary>
        /// Initalizes a new instance of the ClipRegion class
        /// </summary>
        public ClipRegion()
        {
        }

        #endregion

        #region Fields
        private List<ClipPath<double>> items = new List<ClipPath<double>>();
        #endregion

        #region Interface ICloneable

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
