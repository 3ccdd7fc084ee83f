/*
 * Lists three compression settings. Default is zero, so an unset field holds it.
 */
namespace Archive.Core.Compression {

    public enum CompressionLevel {
        Default,
        Fast,
        Maximum
    }
}
