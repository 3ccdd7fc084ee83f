namespace Dalronia.Pdf {
    internal partial class Helper {
        /// <summary>
        /// Constructor does no work, so creating an instance has no side effects.
        /// </summary>
        public Helper() { } // end of Helper.
    } // end of Class Helper.
}// end of namespace
