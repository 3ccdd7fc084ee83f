/*
 * Holds the w:val text of an on/off element, which defaults to "0" with IsDefault true until a
 * non-empty w:val is read. The copy constructor carries both values over.
 */
using Dalronia.Core;

namespace Dalronia.WordML
{
	/// <summary>
	/// wGenericOnOff.
	/// </summary>
	internal class ToggleValue
	{
		public ToggleValue(){
			Reset();
		}
		
		public ToggleValue(ToggleValue other){
			Reset();
			
			if( other==null ){
				return;
			}

			value = other.GetValue();
			IsDefault = other.IsDefault;
		}
		
		public ToggleValue(WordMlReader reader){
			Reset();
			
			this.LoadFromReader(reader);
		}
		
		protected void LoadFromReader(WordMlReader reader){
		    if( reader.HasAttributes ) {
			string s_val 	= null;

			s_val 	= reader.GetAttribute("w:val");
			
			if( s_val!=null && s_val.Length>0 ) {
				// Only a non-empty w:val clears IsDefault; an element without one keeps the
				// default.
				IsDefault = false;
				value 	= s_val;
			}
		    }
		    
		    reader.MoveToElement();
		}
		
		public string GetValue(){
			return value;
		}
		// Other name of IsDefault: no w:val was read.
		public bool IsEmpty { get { return IsDefault; } }

		protected void Reset(){ 
			value = "0";
			IsDefault	= true;
		}

		public bool IsDefault;

		private string value;
	}
}
