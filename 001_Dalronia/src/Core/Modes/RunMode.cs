/*
 * Three run modes numbered 0 to 2, matching ZipRunMode member for member.
 */
namespace Dalronia.Core.Modes {
    internal enum RunMode {
        Default = 0,
        Debug = 1,
        Release  = 2,
    }
}
