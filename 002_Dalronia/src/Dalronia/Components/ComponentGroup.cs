namespace Dalronia.Components
{
    public partial class ComponentGroup
    {
        public TextRunContainer[] Components
        {
            get
            {
                // Builds a new array on every call, so callers can reorder or replace entries
                // without touching the fields; order is always Component01 through Component16.
                return (new TextRunContainer[]
				{this.Component01, this.Component02, this.Component03, this.Component04, this.Component05, this.Component06, this.Component07, this.Component08, this.Component09, this.Component10, this.Component11, this.Component12, this.Component13, this.Component14, this.Component15, this.Component16});
            }
        }

        /// <summary>
        /// Read-only; the value is assigned elsewhere in this type.
        /// </summary>
        public Tag Marker
        {
            get
            {
                return marker;
            }
        }
    }
}
