/*
 * Idle is 6, above Critical, so comparing the numbers does not place it below Lowest.
 */
namespace Dalronia.Pdf {
    internal enum Priority
    {
        Lowest    = 0,
        Low  = 1,
        Normal = 2,
        High   = 3,
        Highest   = 4,
        Critical          = 5,
        Idle          = 6
    }
}
