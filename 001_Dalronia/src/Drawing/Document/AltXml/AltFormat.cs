/*
 * Lists two output kinds, with PDF as 0 and Alternate as 1.
 */
namespace Dalronia.Drawing.Document.AltXml {
    internal enum AltFormat {
        PDF = 0,
        Alternate = 1,
    }
}
