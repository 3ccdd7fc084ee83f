/*
 * Holds a name and a content type. Both are set in the constructor through the public setters, can
 * be changed later and are not checked, so either may be null.
 */
namespace Dalronia.Office.Formatting.Fields.FieldKinds
{
    public class PackageItem
    {
        private string name;
        private string contentType;
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string ContentType
        {
            get { return this.contentType; }
            set { this.contentType = value; }
        }

        public PackageItem(string Name, string contentType)
        {
            this.Name = Name;
            this.ContentType = contentType;
        }
    }
}
