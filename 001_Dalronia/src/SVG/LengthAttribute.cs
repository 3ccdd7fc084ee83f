namespace Dalronia.Xml
{		
	/// <summary>
	///Representation for XML attributes with values of type Length
	///Syntax: LengthAttribute v = new LengthAttribute( document, "10pt" )
	/// </summary>
	internal class LengthAttribute:Dalronia.Xml.XmlAttribute
	{
		/// <summary>
		/// no specified client coordinat system
		/// </summary>
		public const int UnitNone=0;
		/// <summary>
		/// em specified client coordinat system
		/// </summary>
		public const int UnitEm=1;
		/// <summary>
		///  ex specified client coordinat system
		/// </summary>
		public const int UnitEx=2;
		/// <summary>
		/// pixel specified client coordinat system
		/// </summary>
		public const int UnitPx=3;
		/// <summary>
		///  inch specified client coordinat system(found wrong martker in spec at 6.2) 
		/// </summary>
		public const int UnitIn=4;
		/// <summary>
		/// cm specified client coordinat system
		/// </summary>
		public const int UnitCm=5;
		/// <summary>
		///  mm specified client coordinat system
		/// </summary>
		public const int UnitMm=6;
		/// <summary>
		///  point specified client coordinat system
		/// </summary>
		public const int UnitPt=7;
		/// <summary>
		///  pica specified client coordinat system
		/// </summary>
		public const int UnitPc=8;
		/// <summary>
		///  precent value
		/// </summary>
		public const int UnitPercent=9;
		/// <summary>
		/// specifies length's units
		/// </summary>
		protected int Unit;					
		/// <summary>
		/// flag that tree is refined
		/// </summary>
		protected bool Refined=false;
		/// <summary>
		/// value of length
		/// </summary>
		protected double BaseOffset=0;
		/// <summary>
		/// change of length per percent
		/// </summary>
		protected double PercentSpan=0;
		/// <summary>
		///double value of length
		/// </summary>
		protected double NumericValue=0;			
		/// <summary>
		/// indicates that value is label-end()
		/// </summary>
		protected bool LabelEndUsed=false;							
		/// <summary>
		/// indicates that value is body-start()
		/// </summary>
		protected bool BodyStartUsed=false;
		/// <summary>
		/// indicates that value is calculated
		/// </summary>
		protected bool NeedsContext=false;			
		/// <summary>
		/// kepps the string value of length
		/// </summary>
		protected string DeferredText=null;
		/// <summary>
		/// indicates whether XmlLength contains percents
		/// </summary>
		private bool percentUsed=false;
		/// <summary>
		/// indicates whether XmlLength contains "em", "ex" or "px"
		/// </summary>
		private bool relativeUnitsUsed=false;
		/// <summary>
		/// indicates whether XmlLength contains "em"
		/// </summary>
		private bool emUsed=false;
		/// <summary>
		/// indicates that value contains proportional-column-width()
		/// </summary>
		private bool proportionalColumnWidthUsed=false;
		/// <summary>
		/// Ctor for calculated lengths
		/// </summary>
		/// <param name="document">document</param>
		public LengthAttribute(Dalronia.Xml.XmlLoader document):base(document)	{}	
		/// <summary>
		/// Ctor for calculated lengths
		/// </summary>
		/// <param name="document">document</param>
		/// <param name="value">value</param>
		public LengthAttribute(Dalronia.Xml.XmlLoader document,string value):base(document,value)	{}	
		/// <summary>
		/// Ctor for calculated lengths
		/// </summary>
		/// <param name="document">document</param>
		/// <param name="value">value</param>
		/// <param name="name">name</param>
		public LengthAttribute(Dalronia.Xml.XmlLoader document,string value,string name):base(document,value,name)	{}	
		/// <summary>
		/// Ctor for lengths that requre to be calculated when presentation
		/// </summary>
		/// <param name="document">document</param>
		/// <param name="value">value</param>
		/// <param name="deferred">indicates that XmlLength is requre to be calculated when presentation</param>
		public LengthAttribute(Dalronia.Xml.XmlLoader document,string value,bool deferred):base(document,value,deferred)	{}	
		/// <summary>
		/// converts non-standard value []mod[] to another that is compatable with XmlLength
		/// </summary>
		/// <param name="value">value</param>
		/// <returns>converted value</returns>
		public string ResolveModulo(string value)
		{
			// Rewrites each "a mod b" run into its numeric remainder so the later arithmetic
			// passes only see + - * / and parentheses. The loop ends only when no "mod" is left in
			// the string.
			string valSpl="/+-*()";
			//search a first mod entry
			int i=0;
			while (i!=-1)
			{
				i=value.IndexOf("mod");
				if (i!=-1)//if the entry of "mod" was founded
				{
					//serch the symbol of first arithmetical operation after "mod"
					int j=value.IndexOfAny(valSpl.ToCharArray(),i+1);
					if (j==-1) j=value.Length;
	
					//search the begin of jpresentation number with "mod" to calculate
					int j1=0;
					// Walking back from "mod" to the nearest operator or parenthesis gives the
					// start of the left operand; with none, the operand starts at index 0.
					for (int l=i;l>=0;l--)
					{
						if ((value[l]=='+')||(value[l]=='-')||(value[l]=='*')||(value[l]=='/')||(value[l]=='(')||(value[l]==')'))
						{
							j1=l;
							++j1;
							break;
						}
					}
					
					string val=value.Substring(j1,j-j1);
					//get the int presentation of second part of mod operation
					int l1=val.IndexOf("mod");
					// Each operand is parsed as a separate length, so "7mmmod2mm" gives 7 and 2
					// here, and the result keeps the left operand's unit.
					LengthAttribute n=new LengthAttribute(context,val.Substring(0,l1));
					LengthAttribute n1=new LengthAttribute(context,val.Substring(l1+3,val.Length-l1-3));
					double d=n.Value;
					double k=n1.Value;
					//get the int presentation of "mod" operation
					double d2=d%k;
					//string presentation of "mod" operation
					value=value.Remove(j1,j-j1);
					switch (n.Unit)
					{
						case LengthAttribute.UnitMm:
						{
							value=value.Insert(j1,d2.ToString()+"mm");
							break;
						}
						case LengthAttribute.UnitCm:
						{
							value=value.Insert(j1,d2.ToString()+"cm");
							break;
						}
						case LengthAttribute.UnitPt:
						{
							value=value.Insert(j1,d2.ToString()+"pt");
							break;
						}
						case LengthAttribute.UnitPc:
						{
							value=value.Insert(j1,d2.ToString()+"pc");
							break;
						}
						case LengthAttribute.UnitIn:
						{
							value=value.Insert(j1,d2.ToString()+"in");
							break;
						}
						default:
						{
							// Units without a case here (em, ex, px, %, none) are written back as
							// a bare number.
							value=value.Insert(j1,d2.ToString());
							break;
						}
					}
					//insert the "mod" operation presentation into start value
				}
			}
			return value;
		}
		/// <summary>
		/// converts the non-standart value that contains "em" or "ex" entries to standard value
		/// </summary>
		/// <param name="value">non-standard value of length</param>
		/// <param name="emSize">value of "em"</param>
		/// <param name="exSize">value of "ex"</param>
		/// <param name="percents">value of "%"</param>
		/// <returns>converted value</returns>
		protected string ExpandUnits(string value,double emSize,double exSize,double percents)
		{
			System.Globalization.NumberFormatInfo format=new System.Globalization.NumberFormatInfo();
			format.NumberDecimalSeparator=".";
			// Turns every relative unit into a multiplication in points, so "50%" with percents
			// 200 becomes "50*200pt/100", and a pixel counts as one point. It runs only on stored
			// deferred text, once the font sizes and reference length are known.
			value = value.Replace("%","*" +percents.ToString()+"pt/100");
			value = value.Replace("em","*"+emSize.ToString(format)+"pt");
			value = value.Replace("ex","*"+exSize.ToString(format)+"pt");
			value = value.Replace("px","pt");
			return value;
		}
		/// <summary>
		/// converts the non-standard value of length to standard value
		/// </summary>
		/// <param name="value">non-standard value</param>
		/// <returns>converted value</returns>
		private string ExpandUnits(string value)
		{
			// Records the last unit found in the order in, cm, pc, pt, mm. When only one unit kind
			// is present, its suffix is simply stripped and Unit carries the meaning.
			int unitCount=0;
			System.Globalization.NumberFormatInfo format=System.Globalization.NumberFormatInfo.CurrentInfo;
			int j=value.IndexOf("in");
			if (j!=-1)
			{
				++unitCount;
				Unit=LengthAttribute.UnitIn;
			}
			int j1=value.IndexOf("cm");
			if (j1!=-1)
			{
				++unitCount;
				Unit=LengthAttribute.UnitCm;
			}
			int j5=value.IndexOf("pc");
			if (j5!=-1)
			{
				++unitCount;
				Unit=LengthAttribute.UnitPc;
			}
			int j4=value.IndexOf("pt");
			if (j4!=-1)
			{
				++unitCount;
				Unit=LengthAttribute.UnitPt;
			}
			int j3=value.IndexOf("mm");
			if (j3!=-1)
			{
				++unitCount;
				Unit=LengthAttribute.UnitMm;
			}
			// Two or more unit kinds mean the terms cannot share one unit, so every term is scaled
			// to millimetres, e.g. "1in+1cm" becomes "1*25.4+1*10".
			if (unitCount<2)
			{
				value= value.Replace("in","");
				value= value.Replace("cm", "");
				value= value.Replace("pc", "");
				value= value.Replace("pt", "");
				value= value.Replace("mm", "");
				value=value.Replace(".", format.NumberDecimalSeparator);
				value=value.Replace(",", format.NumberDecimalSeparator);
				return value;
			}
			
			value = value.Replace("in","*25.4");
			value = value.Replace("cm", "*10");
			value = value.Replace("pc", "*12*25.4/72");
			value = value.Replace("pt", "*25.4/72");
			value = value.Replace("mm", "");
			value=value.Replace(".", format.NumberDecimalSeparator);
			value=value.Replace(",", format.NumberDecimalSeparator);
			Unit=LengthAttribute.UnitMm;
			return value;
		}
		/// <summary>
		/// make chack a value begins with symbol that requires add symbol 0
		/// </summary>
		/// <param name="expression">value</param>
		/// <returns>converted value</returns>
		private string NormalizeSigns(string expression)
		{
			// The leading "0+" lets an expression that starts with a sign, such as "-5", evaluate
			// as a binary operation.
			expression = "0+"+expression;
			int j=0;			
			string valSpl="/+-*";
			string val=expression;
			//renove spices
			while (j!=-1)
			{
				j=val.IndexOf(' ');
				if (j!=-1)
				{
					expression=expression.Remove(j,1);
					val=expression;
				}
			}
			val=expression;
			//get the count of signs
			int j3=0;
			j=0;
			// Counts operator pairs where an operator is followed by a sign, such as "*-" or "+-";
			// each pair is folded once in the next loop.
			while (val.Length>0 && j!=-1)
			{
				j = val.IndexOfAny(valSpl.ToCharArray()); 
				// This reads val[j+1] with no bounds check, so a trailing operator or a string
				// with no operators throws here, and the callers' catch blocks turn that into a
				// warning.
				if ((val[j+1]=='+')|| (val[j+1]=='-')) ++j3;
				val=val.Remove(0,j+1);
			}
			val=expression;
			j=0;
			while (j3>0)
			{
				j=val.IndexOfAny(valSpl.ToCharArray(),j+1);
				if ((val[j+1]=='+')|| (val[j+1]=='-')) 
				{
					// A unary "+" is simply dropped. A unary "-" flips the nearest + or - to its
					// left, so "0+3*-2" becomes "0-3*2".
					if (val[j+1]=='+')
					{
						val=val.Remove(j+1,1);
					}
					else
					{
						for (int i=j;i>=0;i--)
						{
							if ((val[i]=='+'))
							{
								val=val.Remove(j+1,1);
								val=val.Remove(i,1);
								val=val.Insert(i,"-");
								break;
							}
							if (val[i]=='-')
							{
								val=val.Remove(j+1,1);
								val=val.Remove(i,1);
								val=val.Insert(i,"+");
								break;
							}
						}
					}
					--j3;
				}
			}
			return val;
		}
		/// <summary>
		/// calculates value that not simple
		/// </summary>
		/// <param name="value">value to calculate</param>
		/// <returns>calculated value</returns>
		private string EvaluateArithmetic(string value)
		{
			// Evaluation goes in two passes: first all * and / from left to right, then all + and
			// - from left to right. So "2+3*4" gives 14 and "8-2-1" gives 5.
			value=NormalizeSigns(value);
			string valSpl="/+-*";

			System.Collections.ArrayList operands=new System.Collections.ArrayList();
			System.Collections.ArrayList operators=new System.Collections.ArrayList();
			int position=0;
			// The trailing "+" ends the last operand, so the split loop always finds an operator;
			// that extra operator and its count are removed after the split.
			value+="+";
			int additiveCount=0;
			int multiplicativeCount=0;
			if ((value[0]=='-') || (value[0] == '+'))
			{
				value='0'+value;
			}
			value=value.Replace(" ","");
			while (value.Length>0)
			{
				position=value.IndexOfAny(valSpl.ToCharArray());
				string operand=value.Substring(0,position);
				operands.Add(operand);
				if ((value[position]=='+')|| (value[position]=='-')) ++additiveCount;
				if ((value[position]=='*')|| (value[position]=='/')) ++multiplicativeCount;
				operators.Add(value[position]);
				value=value.Remove(0,position+1);
			}
			// Each pass of the loops below collapses the leftmost remaining operator of its kind
			// into its left operand. The break restarts the scan, because the lists have shifted.
			operators.RemoveAt(operators.Count-1);
			--additiveCount;
			while (multiplicativeCount>0)
			{
				for (int k=0;k<(multiplicativeCount+additiveCount);k++)
				{
					if (operators[k].Equals('*'))
					{
						double product=System.Convert.ToDouble(System.Convert.ToDouble(operands[k])*System.Convert.ToDouble(operands[k+1]));
						operands[k]=System.Convert.ToString(product);
						operands.RemoveAt(k+1);
						operators.RemoveAt(k);
						--multiplicativeCount;
						break;
					}
					if (operators[k].Equals('/'))
					{
						double quotient=System.Convert.ToDouble(System.Convert.ToDouble(operands[k])/System.Convert.ToDouble(operands[k+1]));
						operands[k]=System.Convert.ToString(quotient);
						operands.RemoveAt(k+1);
						operators.RemoveAt(k);
						--multiplicativeCount;
						break;
					}
				
				}

			}
			while (additiveCount>0)
			{
				for (int k=0;k<additiveCount;k++)
				{
					if (operators[k].Equals('+')) 
					{
						double sum=System.Convert.ToDouble(System.Convert.ToDouble(operands[k])+System.Convert.ToDouble(operands[k+1]));
						operands[k]=System.Convert.ToString(sum);
						operands.RemoveAt(k+1);
						operators.RemoveAt(k);
						--additiveCount;
						break;
					}
					if (operators[k].Equals('-')) 
					{
						double difference=System.Convert.ToDouble(System.Convert.ToDouble(operands[k])-System.Convert.ToDouble(operands[k+1]));
						operands[k]=System.Convert.ToString(difference);
						operands.RemoveAt(k+1);
						operators.RemoveAt(k);
						--additiveCount;
						break;
					}
				
				}
			}
			return operands[0].ToString(); 
		}
		/// <summary>
		/// cacls all expression in skobkah
		/// </summary>
		/// <param name="value">converted value that founded in skpbokah</param>
		/// <returns>calculated value</returns>
		private string EvaluateParentheses(string value)
		{
			// Finds the last "(" in the string, which has no "(" after it, so its matching ")" is
			// the first ")" that follows. The innermost groups are evaluated first, e.g.
			// "(1+(2*3))" becomes "(1+6)" and then "7".
			while (value.IndexOf("(")!=-1)
			{
				int j=0;
				int i;
				do
				{
					i=j;
					j=value.IndexOf("(",j);
					++j;
				}while (j!=0);
				// After the do-while, i is one past the last "(", so this decrement points i at
				// that parenthesis.
				--i;
				int j1=value.IndexOf(")",i);
				string inner=value.Substring(i+1,j1-i-1);
				
				value=value.Remove(i,j1-i+1);
				inner=EvaluateArithmetic(inner);
				value=value.Insert(i,inner);
			}
			value=EvaluateArithmetic(value);
			return value;
		}
		/// <summary>
		/// calculate function floor,ceiling,round,min,max,abs
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private string EvaluateFunctions(string value)
		{
			int j=0;
			while (j!=-1)
			{
				// Each function is expanded fully, innermost first, before the next name is tried.
				// The order is floor, ceiling, round, min, max, abs, so an outer floor gets its
				// argument as text that may still hold ceiling() or other calls.
				j=value.IndexOf("floor");
				if (j!=-1)
				{
					int j5=1;
					int j3=j+1;
					// The depth counter starts at 1 for the opening parenthesis and walks until it
					// reaches its match. An unbalanced argument runs past the end of the string
					// and throws, which Parse catches and reports.
					while (j5!=0)
					{
						if (value[j3+5]=='(') ++j5;
						if (value[j3+5]==')') --j5;
						++j3;
					}
					// The argument is the text between the parentheses. For "floor(2.7mm)", j is 0
					// and the matching ")" is at index 11, so this gives "2.7mm".
					string argument=value.Substring(j+6,j3-j-2);
					argument=Floor(argument);
					value=value.Remove(j,j3-j+5);
					value=value.Insert(j,argument);
				}
			}
			j=0;
			while (j!=-1)
			{
				j=value.IndexOf("ceiling");
				if (j!=-1)
				{
					int j5=1;
					int j3=j+1;
					while (j5!=0)
					{
						if (value[j3+7]=='(') ++j5;
						if (value[j3+7]==')') --j5;
						++j3;
					}
					string argument=value.Substring(j+8,j3-j-2);
					argument=Ceiling(argument);
					value=value.Remove(j,j3-j+7);
					value=value.Insert(j,argument);
				}
			}
			j=0;
			while (j!=-1)
			{
				j=value.IndexOf("round");
				if (j!=-1)
				{
					int j5=1;
					int j3=j+1;
					while (j5!=0)
					{
						if (value[j3+5]=='(') ++j5;
						if (value[j3+5]==')') --j5;
						++j3;
					}
					string argument=value.Substring(j+6,j3-j-2);
					argument=Round(argument);
					value=value.Remove(j,j3-j+5);
					value=value.Insert(j,argument);
				}
			}
			j=0;
			while (j!=-1)
			{
				j=value.IndexOf("min");
				if (j!=-1)
				{
					int j5=1;
					int j3=j+1;
					while (j5!=0)
					{
						if (value[j3+3]=='(') ++j5;
						if (value[j3+3]==')') --j5;
						++j3;
					}
					string argument=value.Substring(j+4,j3-j-2);
					// min and max split on the first comma. Their arguments should not hold nested
					// commas; they are compared in points, and the original text of the smaller or
					// larger one is kept.
					int i=argument.IndexOf(",");
					string first=argument.Substring(0,i);
					string second=argument.Substring(i+1,argument.Length-i-1);
					argument=Min(first,second);
					value=value.Remove(j,j3-j+3);
					value=value.Insert(j,argument);
				}
			}
			j=0;
			while (j!=-1)
			{
				j=value.IndexOf("max");
				if (j!=-1)
				{
					int j5=1;
					int j3=j+1;
					while (j5!=0)
					{
						if (value[j3+3]=='(') ++j5;
						if (value[j3+3]==')') --j5;
						++j3;
					}
					string argument=value.Substring(j+4,j3-j-2);
					int i=argument.IndexOf(",");
					string first=argument.Substring(0,i);
					string second=argument.Substring(i+1,argument.Length-i-1);
					argument=Max(first,second);
					value=value.Remove(j,j3-j+3);
					value=value.Insert(j,argument);
				}
			}
			j=0;
			while (j!=-1)
			{
				j=value.IndexOf("abs");
				if (j!=-1)
				{
					int j5=1;
					int j3=j+1;
					while (j5!=0)
					{
						if (value[j3+3]=='(') ++j5;
						if (value[j3+3]==')') --j5;
						++j3;
					}
					string argument=value.Substring(j+4,j3-j-2);
					argument=Abs(argument);
					value=value.Remove(j,j3-j+3);
					value=value.Insert(j,argument);
				}
			}
			return value;

		}
		/// <summary>
		/// floor function
		/// </summary>
		/// <param name="value">expression to calculate</param>
		/// <returns>calculated value</returns>
		private string Floor(string value)
		{
			// Each function result keeps the argument's absolute unit, e.g. floor(2.7mm) gives
			// "2mm". Relative and percent units come back as a bare number.
			LengthAttribute length= new LengthAttribute(context,value);
			string j=System.Math.Floor(length.NumericValue).ToString();
			switch (length.Unit)
			{
				case LengthAttribute.UnitMm:
				{
					j+="mm";
					break;
				}
				case LengthAttribute.UnitCm:
				{
					j+="cm";
					break;
				}
				case LengthAttribute.UnitPt:
				{
					j+="pt";
					break;
				}
				case LengthAttribute.UnitPc:
				{
					j+="pc";
					break;
				}
				case LengthAttribute.UnitIn:
				{
					j+="in";
					break;
				}
			}
			return j;
		}
		/// <summary>
		/// ceiling function
		/// </summary>
		/// <param name="value">expression to calculate</param>
		/// <returns>calculated value</returns>
		private string Ceiling(string value)
		{
			LengthAttribute length= new LengthAttribute(context,value);
			string j=System.Math.Ceiling(length.NumericValue).ToString();
			switch (length.Unit)
			{
				case LengthAttribute.UnitMm:
				{
					j+="mm";
					break;
				}
				case LengthAttribute.UnitCm:
				{
					j+="cm";
					break;
				}
				case LengthAttribute.UnitPt:
				{
					j+="pt";
					break;
				}
				case LengthAttribute.UnitPc:
				{
					j+="pc";
					break;
				}
				case LengthAttribute.UnitIn:
				{
					j+="in";
					break;
				}
			}
			return j;
		}
		/// <summary>
		/// round function
		/// </summary>
		/// <param name="value">expresion to calculate</param>
		/// <returns>calculated value</returns>
		private string Round(string value)
		{
			LengthAttribute length= new LengthAttribute(context,value);
			string j=System.Math.Round(length.NumericValue).ToString();
			switch (length.Unit)
			{
				case LengthAttribute.UnitMm:
				{
					j+="mm";
					break;
				}
				case LengthAttribute.UnitCm:
				{
					j+="cm";
					break;
				}
				case LengthAttribute.UnitPt:
				{
					j+="pt";
					break;
				}
				case LengthAttribute.UnitPc:
				{
					j+="pc";
					break;
				}
				case LengthAttribute.UnitIn:
				{
					j+="in";
					break;
				}
			}
			return j;
		}
		/// <summary>
		/// max function
		/// </summary>
		/// <param name="first">first value</param>
		/// <param name="second">second value</param>
		/// <returns>maximal value</returns>
		private string Max(string first,string second)
		{
			LengthAttribute length= new LengthAttribute(context,first);
			LengthAttribute other= new LengthAttribute(context,second);
			// When the two values are equal, Max keeps the first and Min keeps the second. Values
			// with em, ex or % parse as deferred and count as 0 points here.
			if (length.ToPoints()>= other.ToPoints())
			{
				return first;
			}
			else
			{
				return second;
			}
		}
		/// <summary>
		/// min function
		/// </summary>
		/// <param name="first">first value</param>
		/// <param name="second">second value</param>
		/// <returns>minimum value</returns>
		private string Min(string first,string second)
		{
			LengthAttribute length= new LengthAttribute(context,first);
			LengthAttribute other= new LengthAttribute(context,second);
			if (length.ToPoints()>= other.ToPoints())
			{
				return second;
			}
			else
			{
				return first;
			}
		}
		/// <summary>
		/// abs function
		/// </summary>
		/// <param name="value">value</param>
		/// <returns>absolute value</returns>
		private string Abs(string value)
		{
			LengthAttribute length= new LengthAttribute(context,value);
			string result=System.Math.Abs(length.NumericValue).ToString();
			switch (length.Unit)
			{
				case LengthAttribute.UnitMm:
				{
					result+="mm";
					break;
				}
				case LengthAttribute.UnitCm:
				{
					result+="cm";
					break;
				}
				case LengthAttribute.UnitPt:
				{
					result+="pt";
					break;
				}
				case LengthAttribute.UnitPc:
				{
					result+="pc";
					break;
				}
				case LengthAttribute.UnitIn:
				{
					result+="in";
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Check the value for "label-end"
		/// </summary>
		/// <param name="value">value</param>
		/// <returns>replased value</returns>
		protected virtual string ReplaceLabelEnd(string value)
		{
			// This function is replaced by 0pt, and a flag is set so the caller can add the real
			// offset later.
			if (value.IndexOf("label-end()")!=-1) {LabelEndUsed=true;}
			value =value.Replace("label-end()","0pt");
			return value;
		}

 
		/// <summary>
		/// Check the value for "body-start"
		/// </summary>
		/// <param name="value">"body-start"</param>
		/// <returns>replased value</returns>
		protected virtual string ReplaceBodyStart(string value)
		{
			if (value.IndexOf("body-start()")!=-1) {BodyStartUsed=true;}
			value =value.Replace("body-start()","0pt");
			return value;
		}
		/// <summary>
		/// check a value for ptroportional-column-sidth
		/// </summary>
		/// <param name="value">value</param>
		/// <returns>converted value</returns>
		private string ReplaceProportionalColumnWidth(string value)
		{
			// Only the first proportional-column-width(...) is replaced, and its argument is
			// dropped; the flag tells the caller that the value depends on column proportions.
			int start=value.IndexOf("proportional-column-width(");
			if (start != -1)
			{
				int j=value.IndexOf(")",start);
				value=value.Remove(start,j-start+1);
				value=value.Insert(start,"0pt");
				this.proportionalColumnWidthUsed=true;
			}
			return value;
		}
		/// <summary>
		/// converts the length value 
		/// </summary>
		/// <param name="value">value that need conversion</param>
		protected override void Parse(string value)
		{
			// A null, empty or whitespace-only value falls back to SetDefaults, giving 0pt.
			if (value==null)
			{
				this.InitDefaults();
				return;
			}
			value=value.Trim();
			if (value.Length==0)
			{
				this.InitDefaults();
				return;
			}
			try
			{
				// Functions are expanded before the separator normalisation, so the function
				// helpers see the raw "." or "," in their arguments.
				value = EvaluateFunctions(value);
				value = ReplaceLabelEnd(value);		//conversion for label-end
				value = ReplaceBodyStart(value);		//conversion for body-start 
				value = ReplaceProportionalColumnWidth(value);
			}
			catch(System.Exception)
			{
				context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
				InitDefaults();
				return;
			}
			// A bare "0" is allowed with no unit and skips all later checks.
			if (value.Equals("0"))
			{
				NumericValue=0;
				Unit=LengthAttribute.UnitNone;
				return;
			}
			System.Globalization.NumberFormatInfo format=System.Globalization.NumberFormatInfo.CurrentInfo;
			value=value.Replace(".", format.NumberDecimalSeparator);
			value=value.Replace(",", format.NumberDecimalSeparator);
			value=value.Trim();
			try
			{
				value = ResolveModulo(value);		//convert for mod operation
			}
			catch(System.Exception)
			{
				context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
				InitDefaults();
				return;
			}
			// "div" is a synonym for "/" and has to be replaced before the operator scan below.
			value = value.Replace("div","/");
			//check for artimetical operation
			string valSpl="/+-*";
			// Only values that contain an operator take the expression path. A leading "-" also
			// counts as an operator, so "-5mm" goes through the evaluator too.
			int i=value.IndexOfAny(valSpl.ToCharArray());
			int i1;
			if (i!=-1)
			{
				i1=value.IndexOf("ex");
				if (i1!=-1)
				{
					NeedsContext=true;
					relativeUnitsUsed=true;
				};
				i1=value.IndexOf("em");
				if (i1!=-1)
				{
					NeedsContext=true;
					relativeUnitsUsed=true;
					emUsed=true;
				};
				i1=value.IndexOf("px");
				if (i1!=-1) 
				{
					NeedsContext=true;
					relativeUnitsUsed=true;
				};
				i1=value.IndexOf("%");
				if (i1!=-1) 
				{
					NeedsContext=true;
					percentUsed=true;
				};
				if (NeedsContext)												//if the XmlLength value contains "em', "ex" or "%" entries
				{														//convertation for standard value will done at presentation
					NumericValue=0;
					DeferredText=value;
					return;
				}
				else
				{
					value = ExpandUnits(value);									//standartised sizes in presentation
					try{value = EvaluateParentheses(value);}catch(System.Exception)		//convert the non-simple value
					{
						context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
						InitDefaults();
						value="0";
					}
					// ExpandUnits has set Unit, either to the single unit used or to mm when units
					// were mixed, and the number is tagged with that unit so the simple-value
					// parsing below reads it.
					switch (Unit)
					{
						case UnitMm:
						{
							value+="mm";
							break;
						}
						case UnitCm:
						{
							value+="cm";
							break;
						}
						case UnitPt:
						{
							value+="pt";
							break;
						}
						case UnitPc:
						{
							value += "pc";
							break;
						}
						case UnitIn:
						{
							value += "in";
							break;
						}
					}
				}
			}
			// Mixed units are read as millimetres.
			if (value.Length==0)
			{
				context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
				InitDefaults();
				return;
			}
			// A value ending in a digit has no unit and is parsed as a plain number with UnitNone.
			if (value[value.Length-1]>'/' && value[value.Length-1]<':' ) //if all value is only numeral
			{
				try
				{
					NumericValue=System.Convert.ToDouble(value);			//convert without units specification
				}
				catch(System.Exception)
				{
					context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
					InitDefaults();
					return;
				}
				Unit=LengthAttribute.UnitNone;
				return;
			}
			i1=value.IndexOf('%');													//is the value are percent length
			if (-1!=i1)
			{
				try 
				{
					Unit = LengthAttribute.UnitPercent; 
					value=value.Replace(".", format.NumberDecimalSeparator);
					value=value.Replace(",", format.NumberDecimalSeparator);
					// A percent value has to be a plain number followed by a trailing "%"; any
					// other form fails conversion and produces a warning.
					NumericValue=System.Convert.ToDouble(value.Substring(0,value.Length-1));
					percentUsed=true;
				}
				catch(System.Exception)
				{
					context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
					InitDefaults();
				}
				return;
			}
			// A unit value needs at least one digit plus a two-letter unit, so it must be 3 or
			// more characters long.
			if(3>value.Length)
			{
				context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
				InitDefaults();
				return;
			}
			string length=value.Substring(0,value.Length-2);
			string units=value.Substring(value.Length-2);
			try	
			{
				NumericValue = System.Convert.ToDouble(length);		//convert simple entries 
			}
			catch(System.Exception)
			{
				context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
				InitDefaults();
				return;
			}
			switch(units) 
			{
				case "em":
				{
					Unit = LengthAttribute.UnitEm;
					break;
				}
				case "ex":
				{
					Unit = LengthAttribute.UnitEx;
					break;
				}
				case "px":
				{
					Unit = LengthAttribute.UnitPx;
					break;
				}
				case "in":
				{
					Unit = LengthAttribute.UnitIn;
					break;
				}
				case "cm":
				{
					Unit = LengthAttribute.UnitCm;
					break;
				}
				case "mm":
				{
					Unit = LengthAttribute.UnitMm;
					break;
				}
				case "pt":
				{
					Unit = LengthAttribute.UnitPt;
					break;
				}
				case "pc":
				{
					Unit = LengthAttribute.UnitPc;
					break;
				}
				default :
				{
					context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid length attribute value","Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create(context,value)));
					InitDefaults();
					break;
				}
			}
		}
		/// <summary>
		/// calculates value if attribute value depend to percents.
		/// </summary>
		/// <param name="percents">percent</param>
		/// <returns>distance in pixel</returns>
		public double ToDouble(double percents) 
		{
			// Needs Refine() to have run first; otherwise only a diagnostic is raised and zeros
			// are returned. The result is linear in percents, e.g. a BaseOffset of 10 and a
			// PercentSpan of 0.5 at 40% give 30.
			if (!Refined) context.AddError("Using XmlLength.ToDouble( percents ) in not-refined tree");
			return BaseOffset+percents*PercentSpan;
		}
		/// <summary>
		/// calculates value if attribute value do not depend to percents.
		/// </summary>
		/// <param name="emSize"></param>
		/// <param name="exSize"></param>
		/// <param name="percents"></param>
		/// <returns>distance in pixel</returns>
		public double ToDouble(double emSize,double exSize,double percents) 
		{
			LengthAttribute length;
			// Deferred text is evaluated with the context values filled in: em and ex as multiples
			// of the given sizes, and % of percents, all in points.
			if ((NeedsContext))
			{
				length=new LengthAttribute(context,ExpandUnits(DeferredText,emSize,exSize,percents));
				return length.ToPoints();
			}
			switch (Unit)
			{
				case LengthAttribute.UnitEm:
				{
					return (emSize*NumericValue);
				}
				case LengthAttribute.UnitEx:
				{
					return (exSize*NumericValue);
				}
				case LengthAttribute.UnitPx:
				{
					return NumericValue;
				}
				case LengthAttribute.UnitPercent:
				{
					// Percent gives the given fraction of percents: 25% of 200 is 50.
					return (percents*NumericValue/100);
				}
			}
			// Absolute units go through ToPoints, so em, ex and % are never handled there.
			return ToPoints();
		}
		/// <summary>
		/// sets default values
		/// </summary>
		protected override void InitDefaults()
		{
			NumericValue = 0.0;
			Unit = LengthAttribute.UnitPt;
			LabelEndUsed = false;
			BodyStartUsed = false;
			NeedsContext = false;
			percentUsed=false;
			relativeUnitsUsed=false;
			emUsed=false;
			proportionalColumnWidthUsed=false;
			BaseOffset=PercentSpan=0;
			Refined=false;
			DeferredText=null;
		}

		/// <summary>
		/// Current length attribute's units 
		/// <seealso cref="LengthAttribute"/> for LengthAttribute.Unit values
		/// </summary>
		public int UnitType 
		{
			get 
			{
				return Unit;
			}
		}


		/// <summary>
		/// converts value to Point
		/// for percent just returns NumericValue
		/// </summary>
		/// <returns></returns>
		public virtual double ToPoints()
		{
			switch(UnitType) 
			{
				case LengthAttribute.UnitNone :
				{
					return NumericValue;
				}
				case LengthAttribute.UnitPx:
				{
					return NumericValue;
				}
				case UnitIn:  //Dimension. u2in
				{
					// 72 points to the inch: 1in gives 72, 2.54cm gives 72, 25.4mm gives 72, and
					// 1pc gives 12.
					return NumericValue * 72;
				}
				case LengthAttribute.UnitCm:
				{
					return NumericValue / 2.54 * 72;
				}
				case UnitMm:  //u2mm
				{
					return NumericValue / 25.4 * 72;
				}
				case LengthAttribute.UnitPc: 
				{
					return 12* NumericValue;
				}
				case LengthAttribute.UnitPt:  //u2pt
				{
					return NumericValue;
				}

				default:
				{
					return 0;
				}
			}
		}

		/// <summary>
		///  creates the refined value. All percen indicactors will differentiated.
		/// </summary>
		public void Refine(double emSize,double exSize)
		{
			// The two evaluations split the value into a fixed part and a slope per percent. For
			// example "10pt+50%" gives a BaseOffset of 10 and a PercentSpan of 0.5.
			BaseOffset=ToDouble(emSize,exSize,0);
			PercentSpan=percentUsed?ToDouble(emSize,exSize,1)-BaseOffset:0;
			Refined = true;
		}
		/// <summary>
		/// indicates that tree was refined
		/// </summary>
		public bool IsRefined 
		{
			get
			{
				return Refined;
			}
		}
		/// <summary>
		/// value of length
		/// </summary>
		public double Offset
		{
			get
			{
				return BaseOffset;
			}
		}
		/// <summary>
		/// Change of length per percent
		/// </summary>
		public double Span
		{
			get
			{
				return PercentSpan;
			}
		}

		/// <summary>
		/// double value 
		/// </summary>
		public double Value
		{
			get { return NumericValue; }
		}
		
		/// <summary>
		/// valuse is label-end
		/// </summary>
		public bool HasLabelEnd
		{
			get 
			{
				return LabelEndUsed;
			}
		}
		/// <summary>
		/// indicates that value is body-start 
		/// </summary>
		public bool HasBodyStart
		{
			get 
			{
				return BodyStartUsed;
			}
		}
		/// <summary>
		/// indicates that value is calculated
		/// </summary>
		public bool IsDeferred
		{
			get 
			{
				return NeedsContext;
			}
		}
		/// <summary>
		/// value as string
		/// </summary>
		public string DeferredExpression
		{
			get 
			{
				return DeferredText;
			}
		}
		/// <summary>
		/// indicates whether XmlLength contains percents
		/// </summary>
		public bool HasPercent
		{
			get
			{
				return percentUsed;
			}
		}
		/// <summary>
		/// indicates whether XmlLength contains "em", "ex" or "px"
		/// </summary>
		public bool HasRelativeUnits
		{
			get
			{
				return relativeUnitsUsed;
			}
		}
		/// <summary>
		/// indicates whether XmlLength contains "em"
		/// </summary>
		public bool HasEm
		{
			get
			{
				return emUsed;
			}
		}
		/// <summary>
		/// indicates that value contains proportional-column-width()
		/// </summary>
		public bool HasProportionalColumnWidth
		{
			get
			{
				return proportionalColumnWidthUsed;
			}
		}


		/// <summary>
		/// string presentation of XmlLength
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public string ToString(int format)
		{
			string result="";
			result+=NumericValue;
			switch(Unit) 
			{
				case 0 :
				{
					result += "";
					break;
				}
				case UnitEm:
				{
					result += "em";
					break;
				}
				case UnitEx:
				{
					result += "ex";
					break;
				}
				case UnitPx:
				{
					result += "px";
					break;
				}
				case UnitIn:
				{
					result += "in";
					break;
				}
				case UnitCm:
				{
					result += "cm";
					break;
				}
				case UnitMm:
				{
					result += "mm";
					break;
				}
				case UnitPt:
				{
					result += "pt";
					break;
				}
				case UnitPc:
				{
					result += "pc";
					break;
				}
				case UnitPercent:
				{
					result += "%";
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// possible targets for X and Y coordinats
		/// </summary>
		public enum Axis
		{
			X,
			Y,
			Width,
			Height
		};
		

		/// <summary>
		/// value in points
		/// </summary>
		/// <param name="emSize">em size</param>
		/// <param name="exSize">ex size</param>
		/// <param name="bounds">rectangle</param>
		/// <param name="axis">X,Y,Widtrh or height</param>
		/// <returns>double</returns>
		public double ToDouble(double emSize,double exSize,Dalronia.Core.Rectangle2 bounds,LengthAttribute.Axis axis)
		{
			// Percent lengths are taken relative to the box on the chosen axis. X and Y are offset
			// from Left and Bottom, while Width and Height are pure extents.
			if (!percentUsed) return ToDouble(emSize,exSize,0);
			double factor=0;
			LengthAttribute length;
			if ( Unit != UnitPercent)
			{
				// An expression that mixes units with % is evaluated with each "%" as "pt/100", so
				// 50% gives a factor of 0.5. This needs the deferred text, which only expressions
				// with an operator store.
				length=new LengthAttribute(context, DeferredText.Replace ("%" , "pt/100"));
				factor=length.Value;
			} 
			else
			{
				factor= NumericValue/100;
			}
			switch (axis)
			{
				case Axis.X:
					// For example, with Left 10, Width 200 and 25%, this returns 60.
					return bounds.Left+bounds.Width*factor;
				case Axis.Y:
					return bounds.Bottom+bounds.Height*factor;
				case Axis.Width:
					return bounds.Width*factor;
				case Axis.Height:
					return bounds.Height*factor;
			}
			return 0;
			
		}

		/// <summary>
		/// Returns value as string "10pt"
		/// </summary>
		/// <returns></returns>
		public override string ToString() 
		{
			string result="";
			result+=NumericValue;
			switch(Unit) 
			{
				case 0 :
				{
					result += "";
					break;
				}
				case UnitEm:
				{
					result += "em";
					break;
				}
				case UnitEx:
				{
					result += "ex";
					break;
				}
				case UnitPx:
				{
					result += "px";
					break;
				}
				case UnitIn:
				{
					result += "in";
					break;
				}
				case UnitCm:
				{
					result += "cm";
					break;
				}
				case UnitMm:
				{
					result += "mm";
					break;
				}
				case UnitPt:
				{
					result += "pt";
					break;
				}
				case UnitPc:
				{
					result += "pc";
					break;
				}
				case UnitPercent:
				{
					result += "%";
					break;
				}
			}
			return result;
		}

		
	}
}
