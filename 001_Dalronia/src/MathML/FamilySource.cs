/*
 * Turns a comma-separated font family list into an ordered list of font family objects, one entry
 * per name, with the generic names mapped to shared generic families. Parse splits the text on
 * commas and classifies each name; another constructor builds the list from the type codes of an
 * expression's items, and one more adopts a list handed in. The enumerator, the count and the
 * indexed getter all read the same list, which InitDefaults replaces with an empty one.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace Dalronia.MathML
{
	internal class FamilySource:Dalronia.Xml.StringAttribute
	{
		private System.Collections.ArrayList families;
		internal bool UnknownFlag;
		
		public FamilySource(MathMlParser context):base(context)
		{
		}
		
		public FamilySource(MathMlParser context,System.Collections.ArrayList familyList):base(context)
		{
			if(familyList!=null)
				families=familyList;
		}
		
		public FamilySource(MathMlParser context,string value):base(context,value)
		{
		}

		public FamilySource(Dalronia.Xml.XmlLoader context,string value,string name):base(context,value,name)
		{
		}

		public FamilySource(MathMlParser context,Dalronia.Xml.CompositeExpression expression):base(context)
		{

			if(expression==null)
				return;

			// Item type codes 1 to 5 select the generic families; any other item is read as a
			// string attribute, and its value is used as the family name.
			for(int n=0;n<expression.Items.Length;n++)
			{
				switch(expression.Items[n].Type)
				{
					case 1:
						families.Add(Drawing.Fonts.FontFamily.Serif2);
						break;
					case 2:
						families.Add(Drawing.Fonts.FontFamily.SansSerif);
						break;
					case 3:
						families.Add(Drawing.Fonts.FontFamily.Cursive2);
						break;
					case 4:
						families.Add(Drawing.Fonts.FontFamily.Fantasy2);
						break;
					case 5:
						families.Add(Drawing.Fonts.FontFamily.Monospace2);
						break;
					default:
                        families.Add(new Drawing.Fonts.FontFamily(((Dalronia.Xml.IStringAttribute)expression.Items[n]).Value));
						break;
				}
			}
			
		}

		protected override void Parse(string value)
		{
			if(value==null || value.Length==0)
			{
				InitDefaults();
				return ;
			}
			// Called even for non-empty input, so each parse starts from a fresh empty list with
			// the flag set; every branch that adds a family clears the flag.
			InitDefaults();
			String familyName;

			// Names of installed fonts are gathered so that a capitalised generic name can be
			// matched to a real installed family when one exists.
			System.Drawing.Text.InstalledFontCollection col=new System.Drawing.Text.InstalledFontCollection();
			System.Collections.ArrayList installed=new ArrayList ();

			foreach(System.Drawing.FontFamily fontFamily in col.Families)
			{
				installed.Add(fontFamily.Name);
			}
			
			// Each pass takes the text before the first comma as one name and removes it along
			// with the comma; for "Arial, serif" the passes yield "Arial" and then, after
			// trimming, "serif".
			do
			{
				value=value.Trim();
				int i=value.IndexOf(",");
				if(i==-1)
				{
					familyName=value;
					value="";
				}
				else
				{
					familyName=value.Substring(0,i);
					value=value.Remove(0,i+1);
				}

				bool IsString = false;
				// The inner loop runs again only when a capitalised generic name is not installed;
				// the name is then lowercased so the next pass hits a generic case. For example,
				// "'Sans-Serif'" becomes "Sans-Serif", then "sans-serif", which adds the shared
				// SansSerif family.
				do
				{
					IsString = false;
					switch(familyName)
					{
						case "'Sans-Serif'":
						case "'Monospace'":
						case "'Cursive'":
						case "'Fantasy'":
						case "Sans-Serif":
						case "Sans Serif":
						case "'Sans Serif'":
						case "Monospace":
						case "Cursive":
						case "Fantasy":
						case "'Serif'":
						case "Serif":
							if( familyName.StartsWith("'") && familyName.EndsWith("'"))
							{
								familyName=familyName.Substring(1,familyName.Length-2);
							}

							if(!installed.Contains(familyName))
							{
								familyName = familyName.ToLower();
								IsString = true;
							}
							else
							{
								UnknownFlag=false;
								families.Add(new Drawing.Fonts.FontFamily(familyName));
							}
							break;
						case "'serif'":
						case "serif":
							UnknownFlag=false;
							families.Add(Drawing.Fonts.FontFamily.Serif2);
							break;
						case "'sans-serif'":
						case "'sans serif'":
						case "sans-serif":
						case "sans serif":
							UnknownFlag=false;
							families.Add(Drawing.Fonts.FontFamily.SansSerif);
							break;
						case "'cursive'":
						case "cursive":
							UnknownFlag=false;
							families.Add(Drawing.Fonts.FontFamily.Cursive2);
							break;
						case "'fantasy'":
						case "fantasy":
							UnknownFlag=false;
							families.Add(Drawing.Fonts.FontFamily.Fantasy2);
							break;
						case "'monospace'":
						case "monospace":
							UnknownFlag=false;
							families.Add(Drawing.Fonts.FontFamily.Monospace2);
							break;
						// Any other name is used as given once one pair of enclosing single quotes
						// is removed.
						default:
							UnknownFlag=false;
							if( familyName.StartsWith("'") && familyName.EndsWith("'"))
							{
								familyName=familyName.Substring(1,familyName.Length-2);
							}
							families.Add(new Drawing.Fonts.FontFamily(familyName));
							break;
					}

				} while ( IsString );
			}while(value.Length>0);

		}

		public System.Collections.IEnumerator GetFamilyEnumerator()
		{
			return families.GetEnumerator();
		}

		public int GetFamilyCount()
		{
			return families.Count;
		}
		public Drawing.Fonts.FontFamily GetFamily(int position)
		{
			return (Drawing.Fonts.FontFamily) families[position];
		}

		protected override void InitDefaults()
		{
			UnknownFlag=true;
			families=new ArrayList();
		}

		public bool IsUnknown
		{
			get
			{
				return UnknownFlag;
			}
			set
			{
				UnknownFlag=value;
			}
		}
	}
}
