namespace Ui.Rendering
{
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// One-time set-up of the rendering support: listens for changes of the user's system colours
    /// so that controls can drop the colours they derived from them.
    /// </summary>
    public static class Bootstrap
    {
        private static bool initialized;

        /// <summary>
        /// Raised after the system colours changed.
        /// </summary>
        public static event EventHandler ColorsChanged;

        public static void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
        }

        public static void EnsureInitialized()
        {
            Initialize();
        }

        private static void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            if (e.Category == UserPreferenceCategory.Color && ColorsChanged != null)
                ColorsChanged(null, EventArgs.Empty);
        }
    }
}
