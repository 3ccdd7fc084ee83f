/*
 * Declares an empty type with no fields, methods or state.
 */
namespace Dalronia.Drawing.Destinations
{
    class PlacementSet
    {
    }
}
