/*
 * Turns text, or a list of prepared character codes, into a PDF string operand written straight to
 * a stream. WriteText picks the form from the font's kind. A Type1Font gets a literal string in
 * parentheses with one escaped byte per character, and a FontFile gets a hex string in angle
 * brackets of big-endian UTF-16 units. A DecoratedFont is unwrapped through its Parent and handled
 * again, and any other font writes nothing. WriteCharCodes skips the lookup and writes codes the
 * caller already holds, in either of the same two forms.
 */
#region usings

using System;
using System.Collections;
using System.IO;
using System.Text;
using Dalronia.Core;
using Dalronia.Drawing.Fonts;
using Dalronia.Fonts;
using Dalronia.Pdf;
using Type1Font = Dalronia.Drawing.Documents.PDF.Type1Font;
using PdfGlyphCode = Dalronia.Drawing.Documents.PDF.PdfGlyphCode;

#endregion

namespace Dalronia.Drawing.Document.PDF
{
    using Encoding = System.Text.Encoding;
    /// <summary>
    /// Stateless; both methods are static and write only to the stream they are given.
    /// </summary>
    internal class PdfTextWriter
    {
        /// <summary>
        /// Characters with no code in a Type1Font become byte 0 and, when progress is not null, add
        /// a "Missed character" warning built from the character, the font's FamilyName and the
        /// caller's data object.
        /// </summary>
        public static void WriteText(IFont parent, String text, ProgressTracker progress, Stream output, object data)
        {
            if (parent is Type1Font)
            {
                Type1Font font = parent as Type1Font;
                int length = text.Length;

                // Each character yields at most two bytes (an escape pair), so twice the text
                // length always suffices.
                byte[] buffer = new byte[length * 2];
                int finalLength = 0;

                int i;
                int index;
                char character;

                for (i = 0; i < length; i++)
                {
                    character = text[i];
                    // Printable codes 33 through 125 are used as their own byte without any table
                    // lookup; space and anything above 125 go through the table search below.
                    if (character >= 33 && character <= 125)
                    {
                        index = character;
                    }
                    else
                    {
                        bool found = true;
                        // Which table is searched depends on the font's Name: PdfGlyphCode.Minus
                        // uses StandardCodes, PdfGlyphCode.Comma uses SymbolCodes, and any other
                        // name goes through CharacterNames indexed by CharacterCodes.
                        if (font.Name != PdfGlyphCode.Minus && font.Name != PdfGlyphCode.Comma)
                        {
                            // The loop still increments index once after the match clears found,
                            // so the decrement below restores it; a match at 65 leaves index at
                            // 66, which becomes 65 again.
                            for (index = 0; found && index < 256; index++)
                            {
                                if (Helper.CharacterNames[Helper.CharacterCodes[index]] == character)
                                {
                                    found = false;
                                }
                            }
                            if (!found)
                            {
                                index--;
                            }
                            else if (character == 8 || character == 9 || character == 10 || character == 12 || character == 13)
                            {
                                index = character;
                            }
                            else
                            {
                                if (progress != null)
                                    progress.Warnings.Add(new Warning("Missed character", "Dalronia.PDFP", CharacterDetail.Create(character, parent.FamilyName, data)));
                                index = 0;
                            }
                        }
                        else if (font.Name == PdfGlyphCode.Minus)
                        {
                            for (index = 0; found && index < 256; index++)
                            {
                                if (Helper.StandardCodes[index] == character)
                                {
                                    found = false;
                                }
                            }
                            if (!found)
                            {
                                index--;
                            }
                            else
                            {
                                if (progress != null)
                                    progress.Warnings.Add(new Warning("Missed character", "Dalronia.PDFP", CharacterDetail.Create(character, parent.FamilyName, data)));
                                index = 0;
                            }
                        }
                        else
                        {
                            for (index = 0; found && index < 256; index++)
                            {
                                if (Helper.SymbolCodes[index] == character)
                                {
                                    found = false;
                                }
                            }
                            if (!found)
                            {
                                index--;
                            }
                            else
                            {
                                if (progress != null)
                                    progress.Warnings.Add(new Warning("Missed character", "Dalronia.PDFP", CharacterDetail.Create(character, parent.FamilyName, data)));
                                index = 0;
                            }
                        }
                    }

                    // These are the PDF literal-string escapes: newline, carriage return, tab,
                    // backspace and form feed become a backslash and a letter, while the two
                    // parentheses and the backslash itself are prefixed with a backslash so they
                    // cannot end or break the string.
                    switch (index)
                    {
                        case 10:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 110;
                            finalLength += 2;
                            continue;
                        case 13:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 114;
                            finalLength += 2;
                            continue;
                        case 9:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 116;
                            finalLength += 2;
                            continue;
                        case 8:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 98;
                            finalLength += 2;
                            continue;
                        case 12:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 102;
                            finalLength += 2;
                            continue;
                        case 41:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 41;
                            finalLength += 2;
                            continue;
                        case 40:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 40;
                            finalLength += 2;
                            continue;
                        case 92:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 92;
                            finalLength += 2;
                            continue;
                        // Vertical tab has no escape here, so it is written as a raw byte like any
                        // other code.
                        case 11:
                            break;
                    }
                    // Every path above leaves index between 0 and 255, so the cast keeps the
                    // value.
                    buffer[finalLength] = (byte) index;
                    finalLength++;
                }
                // Parentheses 40 and 41 wrap the escaped bytes as a PDF literal string.
                output.WriteByte(40);
                output.Write(buffer, 0, finalLength);
                output.WriteByte(41);
                return;
            }

            // Hex strings need no escaping, so the text goes out in its full UTF-16 form rather
            // than being reduced to single-byte codes.
            if (parent is FontFile)
            {
                output.WriteByte(60);
                // Encoding.Unicode is little-endian UTF-16, with two bytes per code unit.
                byte[] encoded = Encoding.Unicode.GetBytes(text);
                for (int i=0; i<encoded.Length / 2.0; i++)
                {
                    // Taking j as 1 and then 0 writes each unit's high byte first, giving
                    // big-endian hex; "é" encodes as E9 00 and is written as 00E9.
                    for (int j=1; j>-1; j--)
                    {
                        // Each byte becomes two uppercase hex digits: a nibble above 9 maps to 65
                        // + n - 10 ('A' to 'F'), otherwise to 48 + n ('0' to '9').
                        if (encoded[2 * i + j] / 16 > 9) output.WriteByte((byte)(65 + encoded[2 * i + j] / 16 - 10));
                        else output.WriteByte((byte)(48 + encoded[2 * i + j] / 16));
                        if (encoded[2 * i + j] % 16 > 9) output.WriteByte((byte)(65 + encoded[2 * i + j] % 16 - 10));
                        else output.WriteByte((byte)(48 + encoded[2 * i + j] % 16));
                    }
                }
                output.WriteByte(62);
                return;
            }

            // The wrapped parent font determines the output form; the recursion repeats until a
            // Type1Font or FontFile is reached.
            if (parent is DecoratedFont)
                WriteText((parent as DecoratedFont).Parent, text, progress, output, data);
        }

        /// <summary>
        /// Every element of text must be a boxed int, because each one is unboxed with an int cast.
        /// </summary>
        public static void WriteCharCodes(bool standard, ArrayList text, Stream output)
        {
            // With standard set, the codes get the same literal-string escaping as the Type1 path
            // in WriteText, without any table lookup or warnings.
            if (standard)
            {
                int length = text.Count;

                byte[] buffer = new byte[length * 2];
                int finalLength = 0;

                int i;
                int index;

                for (i = 0; i < length; i++)
                {
                    // The codes are taken as already final, so characters in the 33 to 125 range
                    // are not treated differently here.
                    index = (int)text[i];

                    switch (index)
                    {
                        case 10:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 110;
                            finalLength += 2;
                            continue;
                        case 13:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 114;
                            finalLength += 2;
                            continue;
                        case 9:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 116;
                            finalLength += 2;
                            continue;
                        case 8:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 98;
                            finalLength += 2;
                            continue;
                        case 12:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 102;
                            finalLength += 2;
                            continue;
                        case 41:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 41;
                            finalLength += 2;
                            continue;
                        case 40:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 40;
                            finalLength += 2;
                            continue;
                        case 92:
                            buffer[finalLength] = 92;
                            buffer[finalLength + 1] = 92;
                            finalLength += 2;
                            continue;
                        case 11:
                            break;
                    }
                    buffer[finalLength] = (byte)index;
                    finalLength++;
                }
                output.WriteByte(40);
                output.Write(buffer, 0, finalLength);
                output.WriteByte(41);
                return;
            }

            {
                // Otherwise each code becomes exactly four characters in an angle-bracket hex
                // string.
                output.WriteByte(60);
                int count = text.Count;
                byte[] buffer = new byte[count * 4];
                for (int i = 0; i < count; i++)
                {
                    // The X4 format pads to four uppercase hex digits, so a code of 31 is written
                    // as 001F.
                    string c = ((int)text[i]).ToString("X4");
                    buffer[4 * i] = (byte)c[0];
                    buffer[4 * i + 1] = (byte)c[1];
                    buffer[4 * i + 2] = (byte)c[2];
                    buffer[4 * i + 3] = (byte)c[3];
                }
                // The buffer is written in one call, after all codes are converted, before the
                // closing bracket.
                output.Write(buffer, 0, count * 4);
                output.WriteByte(62);
            }
        }
    }
}
