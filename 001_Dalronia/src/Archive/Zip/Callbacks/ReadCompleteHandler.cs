/*
 * Declares a callback taking a sender object and ReadProgressArgs, the same parameters as
 * ReadProgressHandler.
 */
namespace Archive.Zip.Callbacks {
    internal delegate void ReadCompleteHandler( object sender, ReadProgressArgs e );
}
