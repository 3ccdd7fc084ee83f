/*
 * Holds a fill's type and width, read from the attributes of the reader's current element; type
 * defaults to solid and width to null.
 */
using Dalronia.Xml;



namespace Dalronia.WordML
{
    internal class FillInfo
    {
        private string type;
        private string width;


        public FillInfo(
        )
        {
            Initialize();
        }

        public FillInfo(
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
                string s = null;

                // An absent or empty attribute leaves the default in place.
                s = reader.GetAttribute("type");
                if (s != null && s.Length > 0)
                    type = s;

                s = reader.GetAttribute("width");
                if (s != null && s.Length > 0)
                    width = s;

            }

            // The value single is stored as solid, so callers see one name for both.
            if (type == "single")
            {
                type = "solid";
            }


            // Returns the reader from any attribute to its element, so the caller continues from
            // the element.
            reader.MoveToElement();
        }

        public string GetType()
        {
            return type;
        }

        public string GetWidth()
        {
            return width;
        }



        protected void Initialize(

        )
        {
            type = "solid";
            width = null;
        }
    }
}
