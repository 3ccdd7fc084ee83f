/*
 * Declares a callback taking a sender object and ReadProgressArgs, the same parameters as
 * ReadCompleteHandler.
 */
namespace Archive.Zip.Callbacks {
    internal delegate void ReadProgressHandler( object sender, ReadProgressArgs e );
}
