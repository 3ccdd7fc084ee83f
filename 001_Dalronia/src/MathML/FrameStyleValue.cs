/*
 * Maps a frame line style word to None, Solid or Dashed. Empty input gives None with the unknown
 * flag set, and any other word also gives None, sets the flag and logs a warning.
 */
using System.Xml.Serialization;

namespace Dalronia.MathML
{
	internal class FrameStyleValue:Dalronia.Xml.XmlEnumAttribute
	{
		public const int None=0;
		public const int Solid=1;
		public const int Dashed=2;

		internal bool UnknownFlag;
		
		public FrameStyleValue(MathMlParser context):base(context)
		{
		}
		
		public FrameStyleValue(MathMlParser context,string value):base(context,value)
		{
		}

		public FrameStyleValue(MathMlParser context,string value,string name):base(context,value,name)
		{
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				InitDefaults();
				return ;
			}
			
			// Cleared first so a valid word overrides an earlier unknown result; the flag is set
			// again only when the switch falls through.
			UnknownFlag=false;
			switch(value)
			{
				case "none":
					enumValue=None;
					return ;

				case "solid":
					enumValue=Solid;
					return ;
                
				case "dashed":
					enumValue=Dashed;
					return ;
			}

			UnknownFlag=true;
			enumValue=None;
			context.Log.Warnings.Add(new Dalronia.Core.Warning("Unknown linestyle value","Dalronia.Xml",Dalronia.Xml.XmlErrorLocation.Create(context,value)));
		}

		public bool IsUnknown
		{
			get
			{
				return UnknownFlag;
			}
		}

		protected override void InitDefaults()
		{
			UnknownFlag=true;
			enumValue=None;
		}

	}
}
