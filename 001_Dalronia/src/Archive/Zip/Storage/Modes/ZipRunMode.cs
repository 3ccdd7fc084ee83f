/*
 * Lists three run modes numbered 0 to 2, with Default at 0 and so the value of an unset field.
 */
namespace Archive.Zip.Storage.Modes {
    internal enum ZipRunMode {
        Default = 0,
        Debug = 1,
        Release  = 2,
    }
}
