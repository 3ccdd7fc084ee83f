/*
 * Holds a shading's pattern value, color and fill. These are read from the w:val, w:color, w:fill
 * and wx:bgcolor attributes, built from a single fill color, or copied from another shading. The
 * pattern defaults to clear.
 */
using System;

using Dalronia.Core;

namespace Dalronia.WordML
{
	/// <summary>
	/// wShd.
	/// </summary>
	internal class Shading
	{       
		public Shading(){
			Reset();
		}
		
		public Shading(Shading other){
			Reset();

			if( other==null ){
				return;
			}

			value = other.GetValue();
			color = other.GetColor();
			fill	= other.GetFill();
		}

		public Shading(string fillColor){
			Reset();
			
			fill = fillColor;
			color	= fillColor;

			value = "clear";
			// IsSimple is set only by this constructor.
			IsSimple	= true;
		}
		
		public Shading(WordMlReader reader){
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

			s_val 	= reader.GetAttribute("w:color");
			
			if( s_val!=null && s_val.Length>0 ) {   				
				color 	= s_val;  
			}

			s_val 	= reader.GetAttribute("w:fill");
			
			if( s_val!=null && s_val.Length>0 ) {   				
				fill	= s_val;  
			}
			
			// When present, wx:bgcolor replaces w:color; otherwise the color becomes the fill,
			// even if w:color was read.
			s_val 	= reader.GetAttribute("wx:bgcolor");
			
			if( s_val!=null && s_val.Length > 0 ) {   				
				color 	= s_val;  
			} else {
				color = fill;
			}

			// Without wx:bgcolor, a pct pattern becomes a gray: pct25 gives (100-25)*2.55 = 191,
			// which is hex bf, so the color is bfbfbf.
			if( value.StartsWith("pct") && reader.GetAttribute("wx:bgcolor")==null ) {
				string percentText = value.Substring(3);
				
				int shade = (int) ((100-System.Convert.ToInt32(percentText))*2.55);
				string hex = shade.ToString("x");
				
				color = hex+hex+hex;
			}

			// Any pattern other than clear and solid adds a warning to the reader's resources.
			if( value!=null && value!="clear" && value!="solid" ) {
				reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unsupported attributes value is used ",
				"Dalronia.WordML", (object) Dalronia.WordML.ElementLocation.Create(reader, value)));
			}
		    }
		    
		    reader.MoveToElement();
		}
		
		public string GetValue(){
			return value;
		}
		// Other name: the w:val of a shading is its pattern.
		public string GetPattern() { return GetValue(); }
		
		public string GetColor(){
			return color;
		}
		
		public string GetFill(){
			return fill;
		}

		protected void Reset(){ 
			value = "clear";
			color	= null;
			fill	= null;

			IsSimple	= false;
		}
		
		public bool IsSimple;		
		
		private string value;
		private string color;
		
		private string fill;
	}
}
