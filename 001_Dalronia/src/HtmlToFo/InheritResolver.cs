/*
 * Rewrites property values that refer to other values, replacing calls such as inherit or
 * from-parent() with text looked up in a ScopedAttributeStack. ResolveValue runs six passes in a
 * fixed order, one for each function name. Each pass handles both a value that is exactly the call
 * and a value that merely contains it. A null produced by any pass skips all later passes and is
 * returned.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Dalronia.Xml;
using Dalronia.Css;

namespace Dalronia.HtmlToFo
{
	internal class InheritResolver
	{
		public InheritResolver ()
		{
		}

		public static string ResolveValue ( Dalronia.Xml.ScopedAttributeStack attributes, string value, string name )
		{
			// src values are returned untouched, so function names inside them are never
			// substituted.
			if ( name == "src")
				return value;
			
			int p1,p2;
			string aux;
			
			//inherited-property-value
			if (value != null)
			{
				// An exact call is replaced by the value stored under name, or by null when
				// nothing is stored.
				if ( value.Equals ( "inherited-property-value()") )
				{
					aux = attributes.Get ( name );
					if ( aux != null )
					{
						value = aux;
					}
					else
					{
						value = null;
					}
				}
				else	//there's anything before "inherited-property-value()" or "inherited-property-value(args)"
				{
					// The constant 25 is the length of "inherited-property-value(", so s is the
					// argument text up to the next ")". Only the first occurrence is rewritten. An
					// empty argument looks up name and leaves the text unchanged when nothing is
					// found. A named argument looks up that name and falls back to "0mm". Example:
					// "inherited-property-value(size) * 2" with nothing stored under size becomes
					// "0mm * 2".
					p1 = value.IndexOf ( "inherited-property-value(");
					if ( p1 != -1)
					{
						p2 = value.IndexOf ( ")", p1 + 25 );
						string s = value.Substring ( p1 + 25, p2 - p1 - 25 );
						if ( s.Length < 1)
						{
							aux = attributes.Get ( name );
							if ( aux != null )
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
						}
						else
						{
							aux = attributes.Get ( s );
							if ( aux != null )
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
							else
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, "0mm" );
							}
						}
					}
				}
			}

			//inherit
			if (value != null)
			{
				// This pass must follow the previous one, because "inherit" is also the start of
				// "inherited-property-value" and would otherwise be spliced into it.
				if ( value.Equals ( "inherit") )
				{
					aux = attributes.Get ( name );
					if ( aux != null )
					{
						value = aux;
					}
					else
					{
						value = null;
					}
				}
				else	//there's anything before "inherit"
				{
					// A contained "inherit" (7 characters) is swapped for the value under name, or
					// for "0mm" when none is stored. Example: "inherit + 1mm" with 3mm stored
					// gives "3mm + 1mm".
					p1 = value.IndexOf ( "inherit");
					if ( p1 != -1)
					{
						aux = attributes.Get ( name );
						if ( aux != null ) // inherit
						{
							value = value.Remove ( p1, 7);
							value = value.Insert ( p1, aux );
						}
						else //inherit
						{
							value = value.Remove ( p1, 7);
							value = value.Insert ( p1, "0mm" );
						}
					}
				}
			}

			//from-parent
			if (value != null)
			{
				if ( value.Equals ( "from-parent()") )
				{
					aux = attributes.Get ( name );
					if ( aux != null ) //from-parent()
					{
						value = aux;
					}
					else
					{
						value = null;
					}
				}
				else	//there's anything before "from-parent() or from-parent( args )"
				{
					// Follows the same rules as the inherited-property-value pass; 12 is the
					// length of "from-parent(". Every pass uses the same lookup, so from-parent()
					// and inherit resolve to the same stored value.
					p1 = value.IndexOf ( "from-parent(");
					if ( p1 != -1)
					{
						p2 = value.IndexOf ( ")", p1 + 12 );
						string s = value.Substring ( p1 + 12, p2 - p1 - 12);
						if ( s.Length < 1 )
						{
							aux = attributes.Get ( name );
							if ( aux != null ) //from-parent()
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
						}
						else
						{
							aux = attributes.Get ( s );
							if ( aux != null ) //from-parent(arg)
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
							else
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, "0mm" );
							}
						}
					}
				}
			}
			
			//from-nearest-specified-value
			if (value != null)
			{
				if ( value.Equals ( "from-nearest-specified-value()") )
				{
					aux = attributes.Get ( name );
					if ( aux != null ) //from-nearest-specified-value()
					{
						value = aux;
					}
					else
					{
						value = null;
					}
				}
				else	//there's anything before "from-nearest-specified-value() or from-nearest-specified-value( args )"
				{
					// 29 is the length of "from-nearest-specified-value(", used to skip to the
					// argument.
					p1 = value.IndexOf ( "from-nearest-specified-value(");
					if ( p1 != -1)
					{
						p2 = value.IndexOf ( ")", p1 + 29 );
						string s = value.Substring ( p1 + 29, p2 - p1 - 29);
						if ( s.Length < 1 )
						{
							aux = attributes.Get ( name );
							if ( aux != null ) //from-nearest-specified-value()
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
						}
						else
						{
							aux = attributes.Get ( s );
							if ( aux != null ) //from-nearest-specified-value(arg)
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
							else
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, "0mm" );
							}
						}
					}
				}
			}
			
			
			//from-table-column
			if (value != null)
			{
				if ( value.Equals ( "from-table-column()") )
				{
					aux = attributes.Get ( name );
					if ( aux != null ) //from-table-column()
					{
						value = aux;
					}
					else
					{
						value = null;
					}
				}
				else	//there's anything before "from-table-column() or from-table-column( args )"
				{
					p1 = value.IndexOf ( "from-table-column(");
					if ( p1 != -1)
					{
						// 18 is the length of "from-table-column(".
						p2 = value.IndexOf ( ")", p1 + 18 );
						string s = value.Substring ( p1 + 18, p2 - p1 - 18);
						if ( s.Length < 1 )
						{
							aux = attributes.Get ( name );
							if ( aux != null ) //from-table-column()
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
						}
						else
						{
							aux = attributes.Get ( s );
							if ( aux != null ) //from-table-column(arg)
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
							else
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, "0mm" );
							}
						}
					}
				}
			}
			
			//merge-property-values
			if (value != null)
			{
				if ( value.Equals ( "merge-property-values()") )
				{
					aux = attributes.Get ( name );
					if ( aux != null ) //merge-property-values()
					{
						value = aux;
					}
					else
					{
						value = null;
					}
				}
				else	//there's anything before "merge-property-values() or merge-property-values( args )"
				{
					p1 = value.IndexOf ( "merge-property-values(");
					if ( p1 != -1)
					{
						// 22 is the length of "merge-property-values(".
						p2 = value.IndexOf ( ")", p1 + 22 );
						string s = value.Substring ( p1 + 22, p2 - p1 - 22);
						if ( s.Length < 1 )
						{
							aux = attributes.Get ( name );
							if ( aux != null ) //merge-property-values()
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
						}
						else
						{
							aux = attributes.Get ( s );
							if ( aux != null ) //merge-property-values(arg)
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, aux );
							}
							else
							{
								value = value.Remove ( p1, p2 - p1 + 1);
								value = value.Insert ( p1, "0mm" );
							}
						}
					}
				}
			}
			
			// Returns null when the input was null or when an exact call found nothing; otherwise
			// returns the text with at most one rewrite per pass.
			return value;
		}
	}
}
