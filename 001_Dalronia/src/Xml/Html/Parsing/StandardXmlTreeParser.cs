/*
 * Builds a lenient tree parser with its own new name table; Load hands that table to
 * HtmlNames.Register.
 */
namespace Dalronia.Xml.Html.Parsing 
{ 
   using System.Xml; 
   using Dalronia.Collections; 
   using Dalronia.XML; 
   using Dalronia.XML.Css; 
 
   internal partial class StandardXmlTreeParser : XmlTreeParser 
   { 
 
     public StandardXmlTreeParser() : base(HandlerMode.Lenient, null) {; } 
      
     public void Load() 
     { 
       HtmlNames.Register(this.Names); 
      } 
      
   } 
} 
