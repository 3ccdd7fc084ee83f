/*
 * Declares a unit of laid-out text, typed as text, line break, image or space. It has a parent,
 * contents, children, an index range, a font, and measured width, height and baseline. It measures
 * against a width, lays out through a TextShaper, hit-tests a glyph and resets.
 */
using System.Collections;
using System.Collections.Generic;

namespace Dalronia.Unicode {

    interface ITextUnit {
        ITextUnit Parent { get;}
        UnitKind Type { get; }        
        IList Contents { get; }
        IList Children { get; }

        int StartIndex { get; set; }
        int EndIndex { get; set; }
        string Text { get;}
        Dalronia.Drawing.Fonts.IFont Font2 { get; set; }
        TextFormat Measure(TextFormat format, double width);
        int Width { get;}
        int Height { get;}
        int Baseline { get;}     
        bool IsEmpty { get; }
        Hashtable GetAttributes();
        byte HitTest(Dalronia.Core.Orientation orientation, TextShaper.Glyph glyph);
        BidiClass Direction { get; set; }
        void Layout(TextShaper shaper);
        void Reset2();
        
    }

    enum UnitKind {
        None = 0,
        Text = 1,
        LineBreak = 2,
        Image = 3,
        Space = 4,
    }
    
}
