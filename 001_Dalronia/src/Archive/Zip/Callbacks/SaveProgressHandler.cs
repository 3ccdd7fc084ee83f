/*
 * Declares a callback that takes a sender object and a SaveProgressArgs value.
 */
namespace Archive.Zip.Callbacks {
    internal delegate void SaveProgressHandler( object sender, SaveProgressArgs e );
}
