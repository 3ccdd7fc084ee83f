  /*
   * Placeholder page-master whose Create and Clone methods always return null and which never
   * reports itself exhausted.
   */
  using Dalronia.Xml.FO.Formatting.Elements;
  namespace Dalronia.Xml.FO.Core.PageMasters
  {
    internal class PageMasterPlaceholder
    {
        public  static  PageMasterPlaceholder  Create(FoElement  element)
         {
              return  null;
        }
        
        public  PageMasterPlaceholder  Clone()
        {
        return  null;
        }
        
        public  bool IsExhausted
        {
            get{  return  false;}
        }
    }
  }
