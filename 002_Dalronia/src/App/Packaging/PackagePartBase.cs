using System.Xml.Serialization;

namespace App.Packaging
{
    /// <summary>
    /// Base class for package parts that create and register primary and secondary entries.
    /// </summary>
    public abstract class PackagePartBase : CorePartBase
    {
        public PackagePartBase(PackageContainer container)
        : base (container, 0)
        {
        }

        public PackagePartBase(PackageContainer container, int capacity)
        : base (container, capacity)
        {
        }

        #region part creation methods
        /// <summary>
        /// Creates a <see cref="PrimaryPart"/> of the given kind and adds it to this part.
        /// </summary>
        /// <param name="kind">Kind of the <see cref="PrimaryPart"/> to create.</param>
        /// <returns>The added <see cref="PrimaryPart"/>.</returns>
        public PrimaryPart CreatePrimary(PrimaryPart.PartKind kind)
        {
            // Every call builds a new entry owned by this part and asks PartIds for another
            // identifier, so repeated calls with the same kind add separate entries. The caller
            // gets back whatever AddPart returns.
            return this.AddPart<PrimaryPart>(new PrimaryPart(kind, this, PartIds.NewPrimaryId()));
        }

        /// <summary>
        /// Creates a <see cref="SecondaryPart"/> of the given kind and adds it to this part.
        /// </summary>
        /// <param name="kind">Kind of the <see cref="SecondaryPart"/> to create.</param>
        /// <returns>The added <see cref="SecondaryPart"/>.</returns>
        public SecondaryPart CreateSecondary(SecondaryPart.PartKind kind)
        {
            // Secondary identifiers come from NewSecondaryId, not the primary generator.
            return this.AddPart<SecondaryPart>(new SecondaryPart(kind, this, PartIds.NewSecondaryId()));
        }
        #endregion
    }
}
