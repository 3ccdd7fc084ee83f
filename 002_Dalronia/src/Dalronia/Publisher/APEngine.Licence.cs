namespace Dalronia.Publisher
{
    using Dalronia.Core;

    /// <summary>
    /// The Workstation's engine instance, its licence half: the edition queries of PublishDocument
    /// and ArgumentValidator. Every answer comes from the licence module (Security.Invoke), as in
    /// the static half; while no module is loaded, each query throws "Invalid or expired licence."
    /// </summary>
    public sealed partial class APEngine
    {
        /// <summary>
        /// The licence the engine runs under: the key loaded into Security.
        /// </summary>
        internal LicenceKey License
        {
            get { return new LicenceKey(Security.LoadedKey); }
        }

        /// <summary>
        /// Whether the edition's feature word (EditionChecker.GetFeatures) has the given bit set.
        /// </summary>
        internal bool IsFeatureEnabled(long features, int bit)
        {
            return ((features >> bit) & 1) != 0;
        }

        /// <summary>
        /// Asks the licence module whether the engine runs as an evaluation: the writers then lay
        /// out each page with its logo (Page.Layout), and a saved PDF gets every permission off.
        /// </summary>
        internal bool SupportsCompression()
        {
            return FloatBounds.IsEvaluation();
        }

        internal sealed class LicenceKey
        {
            internal readonly string Key;

            internal LicenceKey(string key)
            {
                Key = key;
            }
        }
    }

    /// <summary>
    /// The edition's feature bits (5 PDF, 6 conformance, 7 XPS, 8 TIFF, 9 advanced merge, 10 GDI+, 11 signing,
    /// 13 SVG, 14 ALT, 16 XAML), as the licence module answers them for a key.
    /// </summary>
    internal static class EditionChecker
    {
        internal static long GetFeatures(string key)
        {
            return System.Convert.ToInt64(Security.Invoke("f", new object[] { CodecUtils.Encode(key) }));
        }
    }
}
