/*
 * Declares a color space identified by a numeric SpaceId and a Name.
 */
namespace Dalronia.Drawing.Colors
{
    interface IColorSpace
    {
        int SpaceId { get; }
        string Name { get; }
    }

}
