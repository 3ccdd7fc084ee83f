/*
 * Six test outcomes numbered 0 to 5, with Pass at 0 and so the default value.
 */
namespace Archive.Zip.Storage {
    internal enum ZipTestResult {
        Pass = 0,
        Fail = 1,
        Skipped = 2,
        Corrupt = 3,
        Missing = 4,
        Repaired = 5,
    }
}
