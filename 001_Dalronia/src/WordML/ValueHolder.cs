/*
 * Holds one string value taken from an element's w:val attribute, from a given text, or from
 * another holder, and lets SetValue replace it. A missing or empty w:val leaves the value null,
 * and GetState returns the same value.
 */
using Dalronia.Core;

namespace Dalronia.WordML
{
	/// <summary>
	/// wStyle.
	/// </summary>
	internal class ValueHolder
	{       
		public ValueHolder(){
			Reset();
		}
		
		public ValueHolder(ValueHolder other){
			Reset();

			if( other==null ){
				return;
			}

			value = other.GetValue();
		}

		public ValueHolder(string text){
			Reset();
			
			value = text;
		}
		
		public ValueHolder(WordMlReader reader){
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
		// Other names of GetValue, as the writers call them.
		public string GetState() { return GetValue(); }

		public void SetValue(string text){ 
			value = text;
		}

		protected void Reset(){ 
			value = null;
		}
		
		private string value;
	}
}
