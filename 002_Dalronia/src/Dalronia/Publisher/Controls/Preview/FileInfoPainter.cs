/*
 * Paints one attachment entry onto a shared Graphics: its icon, then rows of grey labels with
 * values beside them. Initialize must run first. It keeps the Graphics in a static field and
 * measures the description label to set the row height and the label-column width, and every
 * position is derived from these. DrawItem computes the positions, shortens the texts to the space
 * left on the right, draws a highlight behind a selected entry, and picks the rows by whether the
 * file at the item's path exists. All state is static, so each item is drawn on the Graphics last
 * passed to Initialize, using the sizes measured then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using Dalronia.Interop.Controls;
using Dalronia.Publisher.Controls.Options;

namespace Dalronia.Publisher.Controls.Preview
{
	using Graphics = System.Drawing.Graphics;
    internal static class FileInfoPainter
    {
        /// <summary>
        /// Horizontal offset from each label to its value, in pixels. It is zero until Initialize
        /// sets it to the description label's measured width.
        /// </summary>
        private static int ColumnHeaderWidth = 0;
        /// <summary>
        /// Vertical step between rows, taken from the measured height of the description label.
        /// While it is zero, before Initialize, every row lands on the same line.
        /// </summary>
        private static int ColumnHeaderHeight = 0;
        /// <summary>
        /// Target of all drawing. It stays null until Initialize, so DrawItem must not be called
        /// earlier.
        /// </summary>
        private static Graphics Renderer;

        /// <summary>
        /// Cuts text from the end until it fits maxWidth and ends it with "...". For "abcdef" the
        /// first pass drops "f" and appends the dots, giving "abcde...". Each later pass removes
        /// the character before the dots, giving "abcd..." and then "abc...". dots tracks where the
        /// ellipsis starts; when it reaches zero the loop stops with just "...", whatever its
        /// width. Empty input comes back unchanged.
        /// </summary>
        private static string GetShortenedString(string input, Font font, int maxWidth)
        {
            StringBuilder shorten = new StringBuilder(input);
            int dots = shorten.Length;
            while (TextRenderer.MeasureText(shorten.ToString(), font).Width > maxWidth && dots > 0)
            {
                if (dots == shorten.Length)
                {
                    shorten.Remove(shorten.Length - 1, 1);
                    shorten.Insert((--dots), "...");
                }
                else
                {
                    shorten.Remove((--dots), 4);
                    shorten.Insert(dots, "...");
                }
            }

            return shorten.ToString();
        }

        /// <summary>
        /// Lays out a grid from the entry's bounds. The icon sits two paddings in from the top-left
        /// corner, and labels start one left padding past the icon's right edge. Each value sits
        /// ColumnHeaderWidth to the right of its label, and each row is ColumnHeaderHeight below
        /// the one before. Example: bounds.X 0, padding 4 and a 32-pixel icon put the icon at X 8
        /// and the labels at X 44; a column width of 70 puts the values at X 114.
        /// </summary>
        private static void getCoordinates(out PointF icon_point, out Point header_name_point, out Point name_point, out Point header_type_point, out Point type_point, out Point header_size_point, out Point size_point, out Point header_description_point, out Point description_point, Rectangle bounds, Image icon, Padding padding)
        {
            icon_point = new PointF(bounds.X + padding.Left * 2, bounds.Y + padding.Top * 2);
            header_name_point = new Point((int)icon_point.X + icon.Width + padding.Left, (int)icon_point.Y);
            name_point = new Point(header_name_point.X + ColumnHeaderWidth, header_name_point.Y);
            header_type_point = new Point(header_name_point.X, header_name_point.Y + ColumnHeaderHeight);
            type_point = new Point(header_type_point.X + ColumnHeaderWidth, header_type_point.Y);
            header_size_point = new Point(header_type_point.X, header_type_point.Y + ColumnHeaderHeight);
            size_point = new Point(header_size_point.X + ColumnHeaderWidth, header_size_point.Y);
            header_description_point = new Point(header_size_point.X, header_size_point.Y + ColumnHeaderHeight);
            description_point = new Point(header_description_point.X + ColumnHeaderWidth, header_description_point.Y);
        }

        /// <summary>
        /// Each label is shortened to descMaxWidth, and a label that had to be shortened blanks its
        /// value, so a value appears only beside a complete label. Values are shortened to
        /// nameMaxWidth. The name is measured in the bold font when selected, because DrawItem
        /// draws it bold then. The size value is the item's Category, and the warning value is the
        /// configured file-not-found message rather than item data.
        /// </summary>
        private static void getTexts(out string col_header_name, out string col_header_type, out string col_header_size, out string col_header_description, out string col_header_warning, out string name, out string type, out string size, out string description, out string warning, bool selected, AttachmentListView.AttachmentItem item, int nameMaxWidth, int descMaxWidth, Font boldFont)
        {
            col_header_name = GetShortenedString(DocumentPropertySettings.Default.NameHeaderString, SystemFonts.DefaultFont, descMaxWidth);
            if (col_header_name != DocumentPropertySettings.Default.NameHeaderString)
                name = String.Empty;
            else
                name = selected ? GetShortenedString(item.Name, boldFont, nameMaxWidth) : GetShortenedString(item.Name, SystemFonts.DefaultFont, nameMaxWidth);

            col_header_type = GetShortenedString(DocumentPropertySettings.Default.TypeHeaderString, SystemFonts.DefaultFont, descMaxWidth);
            if (col_header_type != DocumentPropertySettings.Default.TypeHeaderString)
                type = String.Empty;
            else
                type = GetShortenedString(item.Type, SystemFonts.DefaultFont, nameMaxWidth);

            col_header_size = GetShortenedString(DocumentPropertySettings.Default.SizeHeaderString, SystemFonts.DefaultFont, descMaxWidth);
            if (col_header_size != DocumentPropertySettings.Default.SizeHeaderString)
                size = String.Empty;
            else
                size = GetShortenedString(item.Category, SystemFonts.DefaultFont, nameMaxWidth);

            col_header_description = GetShortenedString(DocumentPropertySettings.Default.DescriptionHeaderString, SystemFonts.DefaultFont, descMaxWidth);
            if (col_header_description != DocumentPropertySettings.Default.DescriptionHeaderString)
                description = String.Empty;
            else
                description = GetShortenedString(item.Description, SystemFonts.DefaultFont, nameMaxWidth);

            col_header_warning = GetShortenedString(DocumentPropertySettings.Default.WarningHeaderString, SystemFonts.DefaultFont, descMaxWidth);
            if (col_header_warning != DocumentPropertySettings.Default.WarningHeaderString)
                warning = String.Empty;
            else
                warning = GetShortenedString(DocumentPropertySettings.Default.FileNotFoundMessage, SystemFonts.DefaultFont, nameMaxWidth);
        }

        /// <summary>
        /// Outlines and fills a rounded rectangle of radius 6 in the highlight colour. The fill is
        /// a diagonal gradient from alpha 8 to alpha 96.
        /// </summary>
        private static void drawBackground(Rectangle bounds)
        {
            using (LinearGradientBrush brush = new LinearGradientBrush(bounds, Color.FromArgb(8, SystemColors.Highlight), Color.FromArgb(96, SystemColors.Highlight), System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal))
            {
                Renderer.DrawPath(SystemPens.Highlight, RoundedRectangles.GetRoundedPath(bounds, 6f));
                Renderer.FillPath(brush, RoundedRectangles.GetRoundedPath(bounds, 6f));
            }
        }

        /// <summary>
        /// Must be called before DrawItem, and again whenever the target Graphics changes, since
        /// the Graphics is stored and reused.
        /// </summary>
        public static void Initialize(Graphics g)
        {
            Renderer = g;
            Renderer.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            SizeF size = g.MeasureString(DocumentPropertySettings.Default.DescriptionHeaderString, SystemFonts.DefaultFont);
            ColumnHeaderHeight = (int)size.Height;
            // The label column is exactly as wide as the description label, so the values start
            // where that label ends.
            ColumnHeaderWidth = (int)g.MeasureString(DocumentPropertySettings.Default.DescriptionHeaderString, SystemFonts.DefaultFont).Width;
        }

        public static void DrawItem(bool selected, AttachmentListView.AttachmentItem item, Rectangle bounds, Padding padding, int width)
        {
            Font boldFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);

            PointF icon_point;
            Point header_name_point, name_point, header_type_point, type_point, header_size_point, size_point, header_description_point, description_point;
            // The icon is converted to a bitmap here only so its width can be read for the layout.
            getCoordinates(out icon_point, out header_name_point, out name_point, out header_type_point, out type_point, out header_size_point, out size_point, out header_description_point, out description_point, bounds, item.Icon.ToBitmap(), padding);
            string col_header_name, col_header_type, col_header_size, col_header_description, col_header_warning,
                    name, type, size, description, warning;
            // The drawing area starts one padding left of the icon and spans the given width less
            // the horizontal padding. Both limits passed to getTexts come from its width: with
            // width 400, padding 4 and the example layout, values may use 392 - 4 - 114 = 274
            // pixels and labels 392 - 4 - 44 = 344.
            Rectangle elements_bounds = new Rectangle((int)icon_point.X - padding.Left, header_name_point.Y - padding.Top, width - padding.Horizontal, bounds.Height - padding.Top * 2);
            getTexts(out col_header_name, out col_header_type, out col_header_size, out col_header_description, out col_header_warning,
                 out name, out type, out size, out description, out warning, selected, item, elements_bounds.Width - padding.Right - name_point.X,
                 elements_bounds.Width - padding.Right - header_name_point.X, boldFont);
            // The background is drawn first so the icon and texts paint over it.
            if (selected) drawBackground(elements_bounds);

            Renderer.DrawImage(item.Icon.ToBitmap(), icon_point);
            TextRenderer.DrawText(Renderer, col_header_name, SystemFonts.DefaultFont, header_name_point, SystemColors.GrayText);
            TextRenderer.DrawText(Renderer, name, selected ? boldFont : SystemFonts.DefaultFont, name_point, SystemColors.ControlText);
            // An existing file shows rows for name, size, type and description; the size label and
            // value take the second row's points and type takes the third. A missing file shows
            // name, description, and a bold warning label with the not-found message.
            if (System.IO.File.Exists(item.Path))
            {
                TextRenderer.DrawText(Renderer, col_header_size, SystemFonts.DefaultFont, header_type_point, SystemColors.GrayText);
                TextRenderer.DrawText(Renderer, size, SystemFonts.DefaultFont, type_point, SystemColors.ControlText);
                TextRenderer.DrawText(Renderer, col_header_type, SystemFonts.DefaultFont, header_size_point, SystemColors.GrayText);
                TextRenderer.DrawText(Renderer, type, SystemFonts.DefaultFont, size_point, SystemColors.ControlText);
                TextRenderer.DrawText(Renderer, col_header_description, SystemFonts.DefaultFont, header_description_point, SystemColors.GrayText);
                TextRenderer.DrawText(Renderer, description, SystemFonts.DefaultFont, description_point, SystemColors.ControlText);
            }
            else
            {
                TextRenderer.DrawText(Renderer, col_header_description, SystemFonts.DefaultFont, header_type_point, SystemColors.GrayText);
                TextRenderer.DrawText(Renderer, description, SystemFonts.DefaultFont, type_point, SystemColors.ControlText);
                TextRenderer.DrawText(Renderer, col_header_warning, boldFont, header_description_point, SystemColors.GrayText);
                TextRenderer.DrawText(Renderer, warning, SystemFonts.DefaultFont, description_point, SystemColors.ControlText);
            }
        }
    }
}
