using Dalronia.Core;

namespace Dalronia.WordML
{
    /// <summary>
    /// Floating table positioning (w:tblpPr).
    /// </summary>
    internal class TableFloatingPosition
    {
        //
        //Properties start
        //

        //
        // define the minimum horizontal distance (in twips, from any text)
        // which shall be required to exist between this text and the current table
        //
        private string leftFromText;

        //
        // define the minimum horizontal distance (in twips, from any text)
        // which shall be required to exist between this text and the current table
        //
        private string rightFromText;

        //
        // define the topFromText attribute as the minimum vertical distance
        // (in twips, from any text) which shall be required to exist between
        // this text and the current table
        //
        private string topFromText;

        //
        // define the bottomFromText attribute as the minimum vertical distance
        // (in twips from any text) which shall be required to exist between
        // this text and the current table
        //
        private string bottomFromText;

        //
        // define the vertAnchor attribute as the vertical anchor from which all
        // measurements inside this table are taken. If this attribute is omitted
        // then the vertical anchor inside this table defaults to being relative
        // to the text
        //
        private string vertAnchor;

        //
        // define the horzAnchor attribute as the horizontal anchor from which all
        // measurements inside this table are taken. If this attribute is omitted
        // then the horizontal anchor inside this table defaults to being relative
        // to the text
        //
        private string horzAnchor;

        //
        // define the tblpXSpec attribute as the horizontal alignment of the
        // current table as defined by its table properties tblpX and horzAnchor.
        // If this element is not specified, then the horizontal alignment of the
        // containing table is determined by tblpX. If this attribute has a value of
        // right then the right edge of the current table is placed that distance
        // away from rightFromText. If this attribute has a value of left then the
        // left edge of the current table is placed that distance away from leftFromText.
        //
        private string tblpXSpec;

        //
        // define the tblpX attribute as the horizontal distance from the current
        // anchor from which the current table should be placed. 
        //
        private string tblpX;

        //
        // define the tblpYSpec attribute as the vertical alignment of the current
        // table as defined by its table properties tblpY and vertAnchor.
        // If this element is not specified, then the vertical alignment of the
        // containing table is determined by tblpY. If this attribute has a value
        // of bottom then the bottom edge of the current table is placed that distance
        // away from topFromText. If this attribute has a value of top then the top
        // edge of the current table is placed that distance away from bottomFromText.
        //
        private string tblpYSpec;

        //
        // define the tblpY attribute as the vertical distance from the anchor from
        // which the current table should be placed. 
        //
        private string tblpY;

        //
        // Set when the table is anchored to the page or to the margin
        //
        public bool isAnchoredToPage;

        //
        //Properties end
        //

        //
        // Constructors
        //
        public TableFloatingPosition() 
        {
            Reset();
        }

        /// <summary>
        /// All positioning fields are strings, so copying the references copies the values.
        /// </summary>
        public TableFloatingPosition(TableFloatingPosition source) 
        {
            Reset();

            if (source == null)
            {
                return;
            }

            leftFromText = source.GetLeftFromText();
            rightFromText = source.GetRightFromText();
            topFromText = source.GetTopFromText();
            bottomFromText = source.GetBottomFromText();
            vertAnchor = source.GetVertAnchor(); 
            horzAnchor = source.GetHorzAnchor();
            tblpXSpec = source.GetTblpXSpec();
            tblpX = source.GetTblpX();
            tblpYSpec = source.GetTblpYSpec();
            tblpY = source.GetTblpY();
            isAnchoredToPage = source.isAnchoredToPage;
        }
    
        /// <summary>
        /// Reset sets both anchors to "text" before reading, so an omitted anchor attribute keeps
        /// that default.
        /// </summary>
        public TableFloatingPosition(WordMlReader reader) 
        {
            Reset();
            ReadXml(reader);
        }

        //
        // External functions
        //

        protected void ReadXml(WordMlReader reader)
        {
            // An attribute that is present but empty is treated as absent, and the default from
            // Reset is kept.
            if( reader.HasAttributes )
            {
                string _sw_p_w_val = null;

                _sw_p_w_val = reader.GetAttribute("w:leftFromText");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    leftFromText = _sw_p_w_val;
                
                _sw_p_w_val = reader.GetAttribute("w:rightFromText");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    rightFromText = _sw_p_w_val;

                _sw_p_w_val = reader.GetAttribute("w:topFromText");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    topFromText = _sw_p_w_val;

                _sw_p_w_val = reader.GetAttribute("w:bottomFromText");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    bottomFromText = _sw_p_w_val;

                _sw_p_w_val = reader.GetAttribute("w:vertAnchor");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    vertAnchor = _sw_p_w_val;

                _sw_p_w_val = reader.GetAttribute("w:horzAnchor");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    horzAnchor = _sw_p_w_val;

                _sw_p_w_val = reader.GetAttribute("w:tblpXSpec");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    tblpXSpec = _sw_p_w_val;

                _sw_p_w_val = reader.GetAttribute("w:tblpX");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    tblpX = _sw_p_w_val;

                _sw_p_w_val = reader.GetAttribute("w:tblpYSpec");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    tblpYSpec = _sw_p_w_val;

                _sw_p_w_val = reader.GetAttribute("w:tblpY");
                if (_sw_p_w_val != null && _sw_p_w_val.Length != 0)
                    tblpY = _sw_p_w_val;


                // Both "page" and "margin" count as page anchoring. The flag is only ever set to
                // true here, never back to false.
                if (vertAnchor == "page" || vertAnchor == "margin" ||
                    horzAnchor == "page" || horzAnchor == "margin")
                {
                    isAnchoredToPage = true;
                }

            }

            // The reader is left on the w:tblpPr element so the caller's loop moves past it
            // correctly.
            reader.MoveToElement();
        }

        public string GetLeftFromText()
        {
            return this.leftFromText;
        }

        public string GetRightFromText()
        {
            return this.rightFromText;
        }

        public string GetTopFromText()
        {
            return this.topFromText;
        }

        public string GetBottomFromText()
        {
            return this.bottomFromText;
        }

        public string GetVertAnchor()
        {
            return this.vertAnchor;
        }
        public string GetHorzAnchor()
        {
            return this.horzAnchor;
        }
        public string GetTblpXSpec()
        {
            return this.tblpXSpec;
        }
        public string GetTblpX()
        {
            return this.tblpX;
        }
        public string GetTblpYSpec()
        {
            return this.tblpYSpec;
        }
        public string GetTblpY()
        {
            return this.tblpY;
        }
        // Other names, as the table writer calls them.
        public string GetHorizontalAnchor() { return GetHorzAnchor(); }
        public string GetVerticalAnchor() { return GetVertAnchor(); }
        public string GetHorizontalAlignment() { return GetTblpXSpec(); }
        public string GetVerticalAlignment() { return GetTblpYSpec(); }
        public string GetHorizontalPosition() { return GetTblpX(); }
        public string GetVerticalPosition() { return GetTblpY(); }
        //
        // Internal functions
        //

        #region ClassInitialization
        protected void Reset()
		{
            leftFromText = null;
            rightFromText = null;
            topFromText = null;
            bottomFromText = null;
            // "text" is the default when an anchor attribute is omitted, as the field comments
            // describe.
            vertAnchor = "text";
            horzAnchor = "text";
            tblpXSpec = null;
            tblpX = null;
            tblpYSpec = null;
            tblpY = null;
            isAnchoredToPage = false;
        }
        #endregion
	}
}
