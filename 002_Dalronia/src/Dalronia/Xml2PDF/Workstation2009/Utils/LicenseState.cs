/*
 * Works out the application's license state once, when the class is first used, and keeps it in
 * two static fields. Licensing needs two things: the hardware license store must activate, and the
 * string it returns must load in a fresh APEngine. TryActivate runs the same two-step check for a
 * given path but does not change the stored state.
 */
using System;

using PE = Dalronia.Publisher.APEngine;
using Publisher = Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation2009.Utils
{
    internal class LicenseState
    {
        #region Static Fields
        private static bool isEnabled;
        private static string validConfigPath;
        #endregion // Static Fields
        #region Static Properties
        public static bool IsLicensed
        {
            get
            {
                return isEnabled;
            }
        }
        public static string LicensePath
        {
            get { return validConfigPath; }
        }
        #endregion // Static Properties

        #region Static Constructor
        static LicenseState()
        {
            // Both fields are reset before CheckForEnabling runs, so if the check fails,
            // IsLicensed stays false and LicensePath stays empty.
            isEnabled = false;
            validConfigPath = String.Empty;
            CheckForEnabling();
        }
        #endregion // Static Constructor

        #region Static Methods
        /// <summary>
        /// 
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static bool IsValid(string path)
        {
            return Dalronia.Xml2PDF.Workstation2009.Hardware.LicenseValidator.Validate(path);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        public static bool TryActivate(string path)
        {
            string message = String.Empty;
            // Both steps must succeed. The string the store writes back into message is the path
            // that CanLoad tries to load. The stored IsLicensed and LicensePath values are not
            // updated here.
            return Dalronia.Xml2PDF.Workstation2009.Hardware.LicenseStore.TryActivate(path, ref message) && CanLoad(message);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="path">The path.</param>
        public static void StoreLicense(string path)
        {
            Dalronia.Xml2PDF.Workstation2009.Hardware.LicenseStore.StoreLicense(path);
        }
        private static void CheckForEnabling()
        {
            string message = String.Empty;
            // The && operator skips CanLoad whenever store activation fails.
            isEnabled = Dalronia.Xml2PDF.Workstation2009.Hardware.LicenseStore.TryActivate(ref message) && CanLoad(message);
            if (isEnabled)
            {
                validConfigPath = message;
            }
        }
        /// <summary>
        /// Any exception while creating the engine or loading the path counts as not loadable. The
        /// engine is not kept.
        /// </summary>
        private static bool CanLoad(string path)
        {
            try
            {
                Publisher.APEngine engine = new Publisher.APEngine();
                engine.Load(path);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion // Static Methods
    }
}
