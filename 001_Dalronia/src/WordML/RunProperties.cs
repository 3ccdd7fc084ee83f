/*
 * Holds the character formatting of a run or style, with one optional field per WordML run
 * property; null means the property was not given. The reader constructor fills the fields from
 * the children of w:rPr, and the copy constructor duplicates each set field through that type's
 * copy constructor. Two merges combine formatting: MergeFrom(other, overwrite) lets the other set
 * win, while MergeFrom(other) only fills gaps, which is how Style2 layers a parent style under a
 * child. ApplyNumbering picks list levels from the numbering definitions and merges their run
 * formatting over this set.
 */
namespace Dalronia.WordML {
    using System;
    using System.Xml;
    using System.Xml.Schema;
    using System.Collections;
    internal class RunProperties  {
        /// <summary>
        /// Filled from an aml:annotation child, but unlike the formatting fields it is neither
        /// copied nor merged.
        /// </summary>
        private AnnotationReader annotation; 
        private RunStyleReference runStyle; 
        /// <summary>
        /// Each formatting field stays null until its element is read, copied or merged in. A null
        /// field is exactly what the gap-filling merge looks for.
        /// </summary>
        private OnOffProperty bold; 
        private OnOffProperty boldComplexScript; 
        private UnderlineValue underline; 
        private OnOffProperty italic; 
        private OnOffProperty italicComplexScript; 
        private ColorValue color; 
        private FontFamily2 fontFamily; 
        private OnOffProperty caps; 
        private OnOffProperty smallCaps; 
        private OnOffProperty strike; 
        private OnOffProperty shadow; 
        private OnOffProperty emboss; 
        private OnOffProperty imprint; 
        private OnOffProperty vanish; 
        private ValueHolder spacing; 
        private Border border; 
        private Shading shading; 
        private ShadingPattern highlight; 
        private VerticalAlignValue verticalAlignment; 
        /// <summary>
        /// For the size and the complex-script size, a HalfPointSize marked IsDefault counts as
        /// weaker than a size read from the document in both merges.
        /// </summary>
        private HalfPointSize fontSize; 
        private HalfPointSize fontSizeComplexScript; 
        private OnOffProperty rtl; 
        private ValueElement position; 
        private ValueHolder language; 
        private OnOffProperty doubleStrike; 
        private HalfPointSize kerning; 
        private ValueHolder textScale; 
        /// <summary>
        /// Initialize sets this to false and the copy constructor copies it; no method of this
        /// class sets it to true.
        /// </summary>
        public bool IsSet; 
        public RunProperties() {
            Initialize();
        }
        /// <summary>
        /// Copies each property the source has set and leaves unset ones null. A null source gives
        /// an empty set with IsSet false.
        /// </summary>
        public RunProperties(RunProperties source) {
            Initialize();
            if (source == null)
                return;
            // Each check keeps an unset property null in the copy instead of creating an empty
            // object for it.
            if (source.GetRunStyle() != null)
                runStyle=new RunStyleReference(source.GetRunStyle()); 
            if (source.GetBold() != null)
                bold=new OnOffProperty(source.GetBold()); 
            if (source.GetBoldComplexScript() != null)
                boldComplexScript=new OnOffProperty(source.GetBoldComplexScript()); 
            if (source.GetUnderline() != null)
                underline=new UnderlineValue(source.GetUnderline()); 
            if (source.GetItalic() != null)
                italic=new OnOffProperty(source.GetItalic()); 
            if (source.GetItalicComplexScript() != null)
                italicComplexScript=new OnOffProperty(source.GetItalicComplexScript()); 
            if (source.GetColor() != null)
                color=new ColorValue(source.GetColor()); 
            if (source.GetFontFamily() != null)
                fontFamily=new FontFamily2(source.GetFontFamily()); 
            if (source.GetCaps() != null)
                caps=new OnOffProperty(source.GetCaps()); 
            if (source.GetSmallCaps() != null)
                smallCaps=new OnOffProperty(source.GetSmallCaps()); 
            if (source.GetStrike() != null)
                strike=new OnOffProperty(source.GetStrike()); 
            if (source.GetShadow() != null)
                shadow=new OnOffProperty(source.GetShadow()); 
            if (source.GetEmboss() != null)
                emboss=new OnOffProperty(source.GetEmboss()); 
            if (source.GetImprint() != null)
                imprint=new OnOffProperty(source.GetImprint()); 
            if (source.GetVanish() != null)
                vanish=new OnOffProperty(source.GetVanish()); 
            if (source.GetSpacing() != null)
                spacing=new ValueHolder(source.GetSpacing()); 
            if (source.GetBorder() != null)
                border=new Border(source.GetBorder()); 
            if (source.GetShading() != null)
                shading=new Shading(source.GetShading()); 
            if (source.GetHighlight() != null)
                highlight=new ShadingPattern(source.GetHighlight()); 
            if (source.GetVerticalAlignment() != null)
                verticalAlignment=new VerticalAlignValue(source.GetVerticalAlignment()); 
            // Copying a HalfPointSize keeps its IsDefault flag, so a copied fallback size is still
            // treated as a fallback by later merges.
            if (source.GetFontSize() != null)
                fontSize=new HalfPointSize(source.GetFontSize()); 
            if (source.GetFontSizeComplexScript() != null)
                fontSizeComplexScript=new HalfPointSize(source.GetFontSizeComplexScript()); 
            if (source.GetRtl() != null)
                rtl=new OnOffProperty(source.GetRtl()); 
            if (source.GetPosition() != null)
                position=new ValueElement(source.GetPosition()); 
            if (source.GetDoubleStrike() != null)
                doubleStrike=new OnOffProperty(source.GetDoubleStrike()); 
            if (source.GetLanguage() != null)
                language=new ValueHolder(source.GetLanguage()); 
            if (source.GetKerning() != null)
                kerning=new HalfPointSize(source.GetKerning()); 
            if (source.GetTextScale() != null)
                textScale=new ValueHolder(source.GetTextScale()); 
            IsSet=source.IsSet; 
        }
        /// <summary>
        /// With the plain reader constructor, a run without w:sz keeps fontSize null.
        /// </summary>
        public RunProperties(WordMlReader reader) {
            Initialize();
            ReadFromXml(reader);
        }
        /// <summary>
        /// Used for paragraph styles. After reading, a run without w:sz gets the fallback size of
        /// 20 half-points (10 pt), marked IsDefault so that merges can still replace it.
        /// </summary>
        public RunProperties(WordMlReader reader,bool useDefaultSize) {
            Initialize();
            ReadFromXml(reader);
            if (fontSize == null)
                fontSize=new HalfPointSize("20"); 
        }
        /// <summary>
        /// Builds an empty set whose only value is the fallback 20 half-point size. Style2 uses it
        /// to give a paragraph style that size before any w:rPr is read.
        /// </summary>
        public RunProperties(bool useDefaultSize) {
            if (fontSize == null)
                fontSize=new HalfPointSize("20"); 
        }
        /// <summary>
        /// Walks the children of w:rPr until its end tag and builds one property object per known
        /// element. An element that appears twice keeps the later value, and unknown elements are
        /// skipped.
        /// </summary>
        protected void ReadFromXml(WordMlReader reader) {
            new ValueProperty(); 
            reader.MoveToElement(); 
            // A self-closing w:rPr leaves every property null.
            if (!(reader.IsEmptyElement))
                while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !(reader.Name == "w:rPr")))
                    switch (reader.Name) {
                        case "w:rStyle":
                        {
                            // Only the style reference is stored here; the referenced style's
                            // formatting is not merged in by this method.
                            runStyle=new RunStyleReference(reader); 
                            break;
                        }
                        case "w:b":
                        {
                            bold=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:b-cs":
                        {
                            boldComplexScript=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:u":
                        {
                            underline=new UnderlineValue(reader); 
                            break;
                        }
                        case "w:i":
                        {
                            italic=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:i-cs":
                        {
                            italicComplexScript=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:color":
                        {
                            color=new ColorValue(reader); 
                            break;
                        }
                        case "w:rFonts":
                        {
                            fontFamily=new FontFamily2(reader); 
                            break;
                        }
                        case "wx:font":
                        {
                            new ValueProperty(reader); 
                            break;
                        }
                        case "w:caps":
                        {
                            caps=new OnOffProperty(reader); 
                            break;
                        }
                        // Both spellings of the small-caps element are accepted and fill the same
                        // field.
                        case "w:smallCaps":
                        case "w:smallcaps":
                        {
                            smallCaps=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:strike":
                        {
                            strike=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:shadow":
                        {
                            shadow=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:emboss":
                        {
                            emboss=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:imprint":
                        {
                            imprint=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:vanish":
                        {
                            vanish=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:spacing":
                        {
                            spacing=new ValueHolder(reader); 
                            break;
                        }
                        case "w:bdr":
                        {
                            border=new Border(reader); 
                            break;
                        }
                        case "w:shd":
                        {
                            shading=new Shading(reader); 
                            break;
                        }
                        case "w:highlight":
                        {
                            highlight=new ShadingPattern(reader); 
                            break;
                        }
                        case "w:vertAlign":
                        {
                            verticalAlignment=new VerticalAlignValue(reader); 
                            break;
                        }
                        // A size read here is IsDefault only when its w:val was missing or empty.
                        case "w:sz":
                        {
                            fontSize=new HalfPointSize(reader); 
                            break;
                        }
                        case "w:sz-cs":
                        {
                            fontSizeComplexScript=new HalfPointSize(reader); 
                            break;
                        }
                        case "w:rtl":
                        {
                            rtl=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:position":
                        {
                            position=new ValueElement(reader); 
                            break;
                        }
                        case "w:dstrike":
                        {
                            doubleStrike=new OnOffProperty(reader); 
                            break;
                        }
                        case "w:lang":
                        {
                            language=new ValueHolder(reader); 
                            break;
                        }
                        // w:kern is read as a half-point size like w:sz, but both merges take it
                        // without looking at IsDefault.
                        case "w:kern":
                        {
                            kerning=new HalfPointSize(reader); 
                            break;
                        }
                        case "w:w":
                        {
                            textScale=new ValueHolder(reader); 
                            break;
                        }
                        case "aml:annotation":
                        {
                            annotation=new AnnotationReader(reader,true); 
                            break;
                        }
                    }
            // Hidden text loses its line decorations. When w:vanish is present with any state
            // other than "off", underline, strike and double strike are cleared, whether they were
            // read before or after w:vanish. A vanish with a null state keeps them.
            if (vanish != null && vanish.GetState() != null && vanish.GetState() != "off") {
                underline=null; 
                strike=null; 
                doubleStrike=null; 
            }
        }
        public AnnotationReader GetAnnotation() {
            return annotation;
        }
        public RunStyleReference GetRunStyle() {
            return runStyle;
        }
        public OnOffProperty GetBold() {
            return bold;
        }
        public OnOffProperty GetBoldComplexScript() {
            return boldComplexScript;
        }
        public UnderlineValue GetUnderline() {
            return underline;
        }
        public OnOffProperty GetItalic() {
            return italic;
        }
        public OnOffProperty GetItalicComplexScript() {
            return italicComplexScript;
        }
        public ColorValue GetColor() {
            return color;
        }
        public FontFamily2 GetFontFamily() {
            return fontFamily;
        }
        public OnOffProperty GetCaps() {
            return caps;
        }
        public OnOffProperty GetSmallCaps() {
            return smallCaps;
        }
        public OnOffProperty GetStrike() {
            return strike;
        }
        public OnOffProperty GetShadow() {
            return shadow;
        }
        public OnOffProperty GetEmboss() {
            return emboss;
        }
        public OnOffProperty GetImprint() {
            return imprint;
        }
        public OnOffProperty GetVanish() {
            return vanish;
        }
        public ValueHolder GetSpacing() {
            return spacing;
        }
        public Border GetBorder() {
            return border;
        }
        public Shading GetShading() {
            return shading;
        }
        public void SetShading(Shading value) {
            shading=value; 
        }
        public ShadingPattern GetHighlight() {
            return highlight;
        }
        public VerticalAlignValue GetVerticalAlignment() {
            return verticalAlignment;
        }
        public HalfPointSize GetFontSize() {
            return fontSize;
        }
        public HalfPointSize GetFontSizeComplexScript() {
            return fontSizeComplexScript;
        }
        public OnOffProperty GetRtl() {
            return rtl;
        }
        public ValueElement GetPosition() {
            return position;
        }
        public ValueHolder GetLanguage() {
            return language;
        }
        public OnOffProperty GetDoubleStrike() {
            return doubleStrike;
        }
        public HalfPointSize GetKerning() {
            return kerning;
        }
        public ValueHolder GetTextScale() {
            return textScale;
        }
        /// <summary>
        /// Merges run formatting from numbering list levels into this set. Nothing is done when
        /// there is no list instance and no style to match. With no list instance, each level of
        /// each list definition whose paragraph style matches the given style contributes. With a
        /// list instance, only the one level that the list properties point to in the resolved
        /// definition contributes.
        /// </summary>
        public void ApplyNumbering(NumberingLoader numbering,StyleReference style,ListProperties listProperties) {
            if (listProperties == null && style == null)
                return ; 
            if (listProperties != null && listProperties.GetListInstance() == null && style == null)
                return ; 
            if (listProperties == null || listProperties.GetListInstance() == null)
            {
                System.Collections.IEnumerator enumerator;
                // Definitions are walked in the order their key collection enumerates them. Each
                // matching level overwrites earlier ones, so the last match decides each property
                // it sets.
                enumerator=(numbering.GetListDefinitions().Keys).GetEnumerator(); 
                try {
                    while (enumerator.MoveNext())
                    {
                        string key;
                        key=((string)enumerator.Current); 
                        ListDefinition definition;
                        definition=numbering.GetListDefinitions()[key] as ListDefinition; 
                        foreach (string levelKey in definition.GetLevels().Keys)
                        {
                            ListLevel level;
                            level=definition.GetLevels()[levelKey] as ListLevel; 
                            // A level matches when it names a paragraph style whose value equals
                            // the given style's value; levels without a paragraph style are passed
                            // over here.
                            if (level.GetParagraphStyle() != null && style != null && level.GetParagraphStyle().GetValue() == style.GetValue() || style == null)
                            {
                                // The run formatting of the level's paragraph properties is merged
                                // first and the level's own run properties second. For a property
                                // set in both places, the level's own value wins.
                                if (level.GetParagraphProperties() != null && level.GetParagraphProperties().GetRunProperties() != null)
                                    MergeFrom(level.GetParagraphProperties().GetRunProperties(),true); 
                                MergeFrom(level.GetRunProperties(),true); 
                            }
                        }
                    }
                }
                finally {
                    // Disposes the enumerator when it supports IDisposable, as a foreach loop
                    // would.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();                    
                }
            }
            else
            {
                ListDefinition definition;
                // The list instance value is the key into the resolved definitions. If the lookup
                // yields no ListDefinition, nothing is merged.
                definition=numbering.GetResolvedListDefinitions()[listProperties.GetListInstance().GetValue()] as ListDefinition; 
                if (definition != null)
                {
                    ListLevel level;
                    level=new ListLevel(); 
                    // A "SingleLevel" template whose list properties have isEnabled false always
                    // uses the level stored under "0". Otherwise the level index value is the key,
                    // so index "2" picks the level under "2". A key with no level leaves level
                    // null, and nothing is merged.
                    if (definition.GetTemplateCode() != null && definition.GetTemplateCode().GetValue() == "SingleLevel" && !listProperties.isEnabled)
                        level=definition.GetLevels()["0"] as ListLevel; 
                    else {
                        level=definition.GetLevels()[listProperties.GetLevelIndex().GetValue()] as ListLevel; 
                    }
                    if (level != null)
                    {
                        if (level.GetParagraphProperties() != null && level.GetParagraphProperties().GetRunProperties() != null)
                            MergeFrom(level.GetParagraphProperties().GetRunProperties(),true); 
                        MergeFrom(level.GetRunProperties(),true); 
                    }
                }
            }
        }
        /// <summary>
        /// Layers other over this set, so each property that other has set replaces this set's
        /// value. There are three exceptions: a font family replaces only when it names an ASCII
        /// font, a size replaces only when it was read from the document rather than being a
        /// fallback, and existing shading gives way only if it is not simple. Run style and
        /// annotation are left untouched.
        /// </summary>
        public void MergeFrom(RunProperties other,bool overwrite) {
            if (other == null)
                return ; 
            if (other.GetBold() != null)
                bold=other.GetBold(); 
            if (other.GetBoldComplexScript() != null)
                boldComplexScript=other.GetBoldComplexScript(); 
            if (other.GetUnderline() != null)
                underline=other.GetUnderline(); 
            if (other.GetItalic() != null)
                italic=other.GetItalic(); 
            if (other.GetItalicComplexScript() != null)
                italicComplexScript=other.GetItalicComplexScript(); 
            if (other.GetColor() != null)
                color=other.GetColor(); 
            if (other.GetFontFamily() != null && other.GetFontFamily().GetAscii() != null)
                fontFamily=other.GetFontFamily(); 
            if (other.GetCaps() != null)
                caps=other.GetCaps(); 
            if (other.GetSmallCaps() != null)
                smallCaps=other.GetSmallCaps(); 
            if (other.GetStrike() != null)
                strike=other.GetStrike(); 
            if (other.GetShadow() != null)
                shadow=other.GetShadow(); 
            if (other.GetEmboss() != null)
                emboss=other.GetEmboss(); 
            if (other.GetImprint() != null)
                imprint=other.GetImprint(); 
            // Taking other's vanish does not clear underline or strike here; that rule applies
            // only while reading.
            if (other.GetVanish() != null)
                vanish=other.GetVanish(); 
            if (other.GetSpacing() != null)
                spacing=other.GetSpacing(); 
            if (other.GetBorder() != null)
                border=other.GetBorder(); 
            // If this set's shading is simple, it is kept even when other has shading. If it is
            // not simple, other's shading replaces it. If this set has none, other's shading is
            // taken when present.
            if (shading != null) {
                if (other.GetShading() != null && !shading.IsSimple)
                    shading=other.GetShading(); 
            }
            else if (other.GetShading() != null)
                shading=other.GetShading(); 
            if (other.GetHighlight() != null)
                highlight=other.GetHighlight(); 
            if (other.GetVerticalAlignment() != null)
                verticalAlignment=other.GetVerticalAlignment(); 
            // For example, if this set has an explicit "28" and other has the fallback "20", this
            // set keeps "28". If other has an explicit "24", the result is "24".
            if (other.GetFontSize() != null && !other.GetFontSize().IsDefault)
                fontSize=other.GetFontSize(); 
            if (other.GetFontSizeComplexScript() != null && !other.GetFontSizeComplexScript().IsDefault)
                fontSizeComplexScript=other.GetFontSizeComplexScript(); 
            if (other.GetRtl() != null)
                rtl=other.GetRtl(); 
            if (other.GetPosition() != null)
                position=other.GetPosition(); 
            if (other.GetLanguage() != null)
                language=other.GetLanguage(); 
            if (other.GetDoubleStrike() != null)
                doubleStrike=other.GetDoubleStrike(); 
            if (other.GetKerning() != null)
                kerning=other.GetKerning(); 
            if (other.GetTextScale() != null)
                textScale=other.GetTextScale(); 
        }
        /// <summary>
        /// Fills gaps from other: each property still null here takes other's value, which may
        /// itself be null. Style2 uses this to put a parent style's resolved formatting under a
        /// child's, so the child's own values win. Run style and annotation are not inherited.
        /// </summary>
        public void MergeFrom(RunProperties other) {
            if (other == null)
                return ; 
            if (bold == null)
                bold=other.GetBold(); 
            if (boldComplexScript == null)
                boldComplexScript=other.GetBoldComplexScript(); 
            if (underline == null)
                underline=other.GetUnderline(); 
            if (italic == null)
                italic=other.GetItalic(); 
            if (italicComplexScript == null)
                italicComplexScript=other.GetItalicComplexScript(); 
            if (color == null)
                color=other.GetColor(); 
            // A font family without an ASCII font counts as missing and is replaced by other's,
            // even when other's is null.
            if (fontFamily == null)
                fontFamily=other.GetFontFamily(); 
            else if (fontFamily.GetAscii() == null)
                fontFamily=other.GetFontFamily(); 
            if (caps == null)
                caps=other.GetCaps(); 
            if (smallCaps == null)
                smallCaps=other.GetSmallCaps(); 
            if (strike == null)
                strike=other.GetStrike(); 
            if (shadow == null)
                shadow=other.GetShadow(); 
            if (emboss == null)
                emboss=other.GetEmboss(); 
            if (imprint == null)
                imprint=other.GetImprint(); 
            if (vanish == null)
                vanish=other.GetVanish(); 
            if (spacing == null)
                spacing=other.GetSpacing(); 
            if (border == null)
                border=other.GetBorder(); 
            // Shading is the exception to gap filling. Simple shading from other replaces shading
            // already set here, and with no shading of its own this set takes other's, whatever it
            // is.
            if (shading == null ||
                other.GetShading() != null && other.GetShading().IsSimple)
                shading=other.GetShading(); 
            if (highlight == null)
                highlight=other.GetHighlight(); 
            if (verticalAlignment == null)
                verticalAlignment=other.GetVerticalAlignment(); 
            // A fallback size gives way to any size other has. For example, a child's fallback
            // "20" becomes the parent's explicit "24".
            if (fontSize == null)
                fontSize=other.GetFontSize(); 
            else if (fontSize.IsDefault && other.GetFontSize() != null)
                fontSize=other.GetFontSize(); 
            if (fontSizeComplexScript == null)
                fontSizeComplexScript=other.GetFontSizeComplexScript(); 
            else if (fontSizeComplexScript.IsDefault && other.GetFontSizeComplexScript() != null)
                fontSizeComplexScript=other.GetFontSizeComplexScript(); 
            if (rtl == null)
                rtl=other.GetRtl(); 
            if (position == null)
                position=other.GetPosition(); 
            if (language == null)
                language=other.GetLanguage(); 
            if (doubleStrike == null)
                doubleStrike=other.GetDoubleStrike(); 
            if (kerning == null)
                kerning=other.GetKerning(); 
            if (textScale == null)
                textScale=other.GetTextScale(); 
        }
        /// <summary>
        /// Only resets IsSet; the property fields rely on their default of null.
        /// </summary>
        protected void Initialize() {
            IsSet=false ;
        }
    } 
}
