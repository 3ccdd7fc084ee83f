/*
 * Reads an element's w:val attribute into a string, left null when the attribute is absent or
 * empty, and then returns the reader to the element.
 */
using Dalronia.Core;

namespace Dalronia.WordML
{
	/// <summary>
	/// wTblHeader. 
	/// </summary>
	internal class StringValue
	{       
		public StringValue(){
			Reset();
		}
		
		public StringValue(WordMlReader reader){
			Reset();
			
			this.LoadFromReader(reader);
		}
		
		protected void LoadFromReader(WordMlReader reader){
		    if( reader.HasAttributes ) {
			string s_val 	= null;

			s_val 	= reader.GetAttribute("w:val");
			
			if( s_val!=null && s_val.Length>0 ) {
				value 	= s_val;
			}
		    }
		    
		    reader.MoveToElement();
		}
		
		public string GetValue(){
			return value;
		}
		
		protected void Reset(){ 
			value = null;
		}
		
		private string value;
	}
}
