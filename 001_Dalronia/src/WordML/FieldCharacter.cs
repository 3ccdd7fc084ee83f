/*
 * Reads the w:fldCharType attribute of a field character element and, when it is present, passes
 * it to the reader's TrackNesting with false. It then returns the reader to the element. An absent
 * or empty attribute leaves the type null and skips that call.
 */
namespace Dalronia.WordML
{
	/// <summary>
	/// fldChar.
	/// </summary>
	internal class FieldCharacter
	{       
		private string fieldCharType;

		public FieldCharacter(){
			Reset();
		}
		
		public FieldCharacter(WordMlReader reader){
			Reset();
			
			this.LoadFromReader(reader);
		}
		
		protected void LoadFromReader(WordMlReader reader){
		    if( reader.HasAttributes ) {				
		        string s_val = null;
		        
			s_val    = reader.GetAttribute("w:fldCharType");
			
			if( s_val!=null && s_val.Length>0 ) {
				fieldCharType = s_val;
			}
		    }
		    
		    if( fieldCharType != null ){
			reader.TrackNesting(fieldCharType, false);
		    }
		    
		    reader.MoveToElement();
		}
		
		public string GetFieldCharType(){
			return fieldCharType;
		}
		
		protected void Reset(){
			fieldCharType = null;
		}
	}
}
