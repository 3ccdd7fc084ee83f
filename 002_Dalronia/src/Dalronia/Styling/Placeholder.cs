/*
 * Empty class with no members.
 */
namespace Dalronia.Styling
{
    class Placeholder
    {
    }
}
