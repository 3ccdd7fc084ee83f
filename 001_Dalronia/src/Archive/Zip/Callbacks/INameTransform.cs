/*
 * Declares two string-to-string mappings, one for entry names and one for file names.
 */
namespace Archive.Zip.Callbacks {
    internal interface INameTransform {
        #region Methods

        string TransformForEntry( string name );
        string TransformForFile( string name );
        #endregion Methods
    }
}
