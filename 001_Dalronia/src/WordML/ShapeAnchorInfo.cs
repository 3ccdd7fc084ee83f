/*
 * Captures a shape's anchorx, anchory and type attributes from the reader's current element and
 * derives anchorPage from them; each value stays null unless the element provides it.
 */
using Dalronia.Xml;



namespace Dalronia.WordML
{
    internal class ShapeAnchorInfo
    {
        private string anchorX;
        private string anchorY;
        private string type;
        private string anchorPage;


        public ShapeAnchorInfo(
        )
        {
            Initialize();
        }
        public ShapeAnchorInfo(
            WordMlReader reader
        )
        {
            Initialize();
            ReadAttributes(reader);
        }
        
        protected void ReadAttributes(
            WordMlReader reader
        )

        {
            if (reader.HasAttributes)
            {
                string value = null;

                // An absent or empty attribute keeps the value set by Initialize.
                value = reader.GetAttribute("anchorx");
                if (value != null && value.Length > 0)
                    anchorX = value;
                
                value = reader.GetAttribute("anchory");
                if (value != null && value.Length > 0)
                    anchorY = value;

                value = reader.GetAttribute("type");
                if (value != null && value.Length > 0)
                    type = value;
            }

            // anchorPage becomes page only when both axes anchor to the page; for example, anchorx
            // page with anchory text leaves it null.
            if (anchorX == "page" && anchorY == "page")
                anchorPage = "page";

            // Moves the reader back to the element so later reads start from it.
            reader.MoveToElement();
        }

        public string GetAnchorX()
        {
            return anchorX;
        }

        public string GetAnchorY()
        {
            return anchorY;
        }

        public string GetType()
        {
            return type;
        }

        public string GetAnchorPage()
        {
            return anchorPage;
        }



        protected void Initialize(

        )
        {
            anchorX = null;
            anchorY = null;
            type = null;
            anchorPage = null;
        }
    }
}
