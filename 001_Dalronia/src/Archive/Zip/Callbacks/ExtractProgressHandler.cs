/*
 * Declares a callback that takes a sender object and an ExtractProgressArgs value.
 */
namespace Archive.Zip.Callbacks {
    internal delegate void ExtractProgressHandler( object sender, ExtractProgressArgs e );
}
