using Dalronia.Dialogs;

namespace Dalronia.Export.Modes
{
    /// <summary>
    /// What the notices of the notification panel show: each category is the name of the icon the
    /// panel loads for it (Message.Description), and PDFMode is the Workstation's PDF-mode setting.
    /// </summary>
    internal static class NoticeCategory
    {
        /// <summary>PDF mode allows Type1 fonts, so its notice carries the Type1 icon.</summary>
        public static string PdfNotice
        {
            get { return Resources2.Type1IconName; }
        }

        public static string Encryption
        {
            get { return Resources2.LockIconName; }
        }

        public static string Input
        {
            get { return Resources2.WarnIconName; }
        }

        public static string Document
        {
            get { return Resources2.WarnIconName; }
        }

        public static string Stylesheet
        {
            get { return Resources2.WarnIconName; }
        }

        public static bool PDFMode
        {
            get { return Resources2.PDFMode; }
        }
    }
}
