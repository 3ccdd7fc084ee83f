/*
 * Reads the text of a field instruction element and hands it to the reader's nesting tracking.
 * Text, CDATA and whitespace nodes are read up to the closing w:instrText, and a MERGEFIELD
 * instruction is replaced by the merged value. The result goes to reader.BeginNesting, and a PAGE
 * or NUMPAGES type on the reader's nesting tracker then sets reader.isInBookmark.
 */
using System;
using System.Xml;

using Dalronia.Core;

namespace Dalronia.WordML
{
	/// <summary>
	/// instrText.
	/// </summary>
	internal class FieldInstructionText
	{       
		private string type;

		public FieldInstructionText(){
			Reset();
		}
		
		public FieldInstructionText(WordMlReader reader){
			Reset();
			
			this.LoadFromReader(reader);
		}
		
		protected void LoadFromReader(WordMlReader reader){
            while( reader.Read() && ((reader.NodeType != XmlNodeType.EndElement) || (reader.Name.Equals("w:instrText") != true)) ) {
                try {
                    if( XmlNodeType.CDATA == reader.NodeType ||
                        XmlNodeType.Text == reader.NodeType ||
                        XmlNodeType.SignificantWhitespace == reader.NodeType ||
                        XmlNodeType.Whitespace == reader.NodeType ) {
                        // Each text node overwrites the one before, so only the last text read is
                        // kept. ReadString can leave the reader on the end element, which the
                        // check below catches.
                        type = reader.ReadString();
                    }
                } catch ( Exception ){
                    type = null;
                }

                if( reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("w:instrText") ){
                    break;
                }
            }
            
            if( type != null ){
                if( type.Trim().StartsWith("MERGEFIELD")== true ){
                    type = type.Trim().Remove(0, 10);
                    type = type.Trim();
                    
                    Dalronia.WordML.DocumentField merge = new Dalronia.WordML.DocumentField(type, reader);
                    type = merge.GetResult();
                }

                reader.BeginNesting(type);
            }

            if( (reader.GetNestingTracker().GetType()==Dalronia.WordML.FieldInstruction.Page) || 
            (reader.GetNestingTracker().GetType()==Dalronia.WordML.FieldInstruction.NumPages) ){
                reader.isInBookmark = true;
            }

            reader.MoveToElement();
		}
		
		public string GetInstructionText(){
			return type;
		}
		
		protected void Reset(){
			type = null;
		}
	}
}
