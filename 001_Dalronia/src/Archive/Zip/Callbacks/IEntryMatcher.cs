namespace Archive.Zip.Callbacks {
    /// <summary>
    /// Single-method test; implementers return true when a given name matches.
    /// </summary>
    internal interface IEntryMatcher {
        #region Public Methods

        /// <summary> Test an individual name. </summary>
        /// <param name="name">The name to test.</param>
        /// <returns>True if the name matches, false otherwise.</returns>
        bool IsMatch( string name );
        #endregion Public Methods
    }

}
