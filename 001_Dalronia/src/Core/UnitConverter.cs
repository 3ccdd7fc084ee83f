/*
 * Parses and formats numbers, lengths with units, booleans and integers as text. TryParseNumber is
 * a state machine that reads a number from a position and reports how far it got. ParseNumber and
 * ParseUnitIndex build on it; the latter pairs the number with the longest unit name
 * MatchLongestToken finds after it. Lengths are converted to points and back, and Write formats
 * doubles digit by digit up to a set number of decimals. ReadToken splits quoted lists separated
 * by commas or semicolons. The trailing members are alternative names for these.
 */
namespace Dalronia.Core {
using System;
using System.Collections;

internal class UnitConverter {
	/// <summary>
	/// Records which part of a number TryParseNumber read last.
	/// </summary>
	private enum ParseState {
		Start,
		Sign,
		IntDigits,
		DecimalPoint,
		FracDigits,
		Exponent,
		ExpSign,
		ExpDigits
	}

	public static void SkipWhitespace(string text, ref int pos) {
		while(pos<text.Length && Char.IsWhiteSpace(text[pos]))
			pos++;
	}
	/// <summary>
	/// Returns the index of the longest token found at pos and advances pos by its length; among
	/// tokens of equal length the first wins. Example: tokens "m" and "mm" on "mm" give 1 and move
	/// pos by 2. With no match the result is -1, and the callers here check the index before using
	/// pos.
	/// </summary>
	public static int MatchLongestToken(string text, ref int pos, params string[] tokens) {
		int maxlength = -1;
		int maxi = -1;
		for(int i=0;i<tokens.Length;i++) {
			string str = tokens[i];
			bool eq = true;
			for(int j=0;j<str.Length;j++) {
				if(((pos+j)>=text.Length) || (text[pos+j] != str[j])) {
					eq = false;
					break;
				}
			}
			if(eq && (str.Length>maxlength)) {
				maxlength = str.Length;
				maxi = i;
			}
		}
		pos += maxlength;
		return maxi;
	}
	
	public static string ReadToken(string text, ref int pos) {
		// Tracks open quotes. A quote closes only if it matches the most recent open one;
		// otherwise it opens a new level.
		Stack brackets = new Stack();
		while(pos<text.Length && char.IsWhiteSpace(text[pos]))
			pos++;
		int start = pos;
		bool found = false;
		while(!found && pos<text.Length) {
			char ch = text[pos];
			switch(ch) {
			case '\'':
				if((brackets.Count>0) && ('\''.Equals(brackets.Peek())))
					brackets.Pop();
				else
					brackets.Push('\'');
				pos++;
				break;
			case '"':
				if((brackets.Count>0) && ('"'.Equals(brackets.Peek())))
					brackets.Pop();
				else
					brackets.Push('\"');
				pos++;
				break;
			case ',':
			case ';':
				// A separator outside quotes ends the token. pos is left on it and stepped past
				// below.
				if(brackets.Count==0) {
					found = true;
					break;
				}
				pos++;
				break;
			default:
				pos++;
				break;
			} //switch(ch)
		} //while pos<len
		// Unbalanced quotes throw. One leading and one trailing quote character are dropped before
		// whitespace is trimmed. Example: "'a, b'; c" gives "a, b", with pos just after the
		// semicolon. At the end of the text, pos is not moved further.
		if(brackets.Count==0) {
			if(start<pos && text[start]=='\'') {
				start++;
			} else if(start<pos && text[start]=='"') {
				start++;
			} 
			int end = pos;
			if(end>start && text[end-1]=='\'') {
				end--;
			} else if(end>start && text[end-1]=='"') {
				end--;
			}
			if(pos<text.Length)
				pos++;
			// trim both ends
			for(;start<end && char.IsWhiteSpace(text[start]);start++);
			for(;start<end && char.IsWhiteSpace(text[end-1]);end--);
			return text.Substring(start,end-start);
		}
		else
			throw new Exception("Invalid data string");
	} //ReadToken

	public static bool TryParseNumber(string text, ref int pos, ref double result) {
		if(text==null) {result=0;return false;}
		bool negative = false;
		ParseState state = ParseState.Start;
		// Holds the position just after the last digit. On exit pos is set back to it, so a
		// trailing sign, point or exponent marker stays unread.
		int  lastPos  = 0;
		double mantissa  = 0;
		// Holds the weight of the next fractional digit, and after 'e' is reused as the exponent
		// value.
		double scale  = 0;
		bool done  = false;
		// Leading whitespace is not skipped; it ends the parse at once.
		while(!done && pos<text.Length) {
			switch(text[pos]) {
			case '0':
			case '1':
			case '2':
			case '3':
			case '4':
			case '5':
			case '6':
			case '7':
			case '8':
			case '9':
				switch(state) {
				case ParseState.Start:
				case ParseState.Sign:
				case ParseState.IntDigits:
					mantissa *= 10;
					mantissa += (int)(text[pos]-'0');                
					pos++;
					state = ParseState.IntDigits;
					lastPos = pos;
					break;
				case ParseState.DecimalPoint:
				case ParseState.FracDigits:
					scale /= 10;
					mantissa += scale*(int)(text[pos]-'0');
					pos++;
					state = ParseState.FracDigits;
					lastPos = pos;
					break;
				case ParseState.Exponent:
				case ParseState.ExpSign:
				case ParseState.ExpDigits:
					scale *= 10;
					scale += (int)(text[pos]-'0');
					pos++;
					state = ParseState.ExpDigits;
					lastPos = pos;
					break;
				default:
					done = true;
					break;
				}
				break;// number 0..9
			case '+':
			case '-':
				switch(state) {
				case ParseState.Start:
					negative = text[pos] == '-';
					pos++;                                             
					state = ParseState.Sign;
					break;
				case ParseState.Exponent:
					negative = text[pos] == '-';
					pos++;
					state = ParseState.ExpSign;
					break;
				default:
					done = true;
					break;
				}
				break;// '+','-'
			case '.':
				switch(state) {
				case ParseState.Start:
				case ParseState.Sign:
				case ParseState.IntDigits:
					scale = 1;
					pos++;
					state = ParseState.DecimalPoint;
					break;
				default:
					done = true;
					break;
				}
				break;//'.'
			case 'E':
			case 'e':
				switch(state) {
				case ParseState.IntDigits:
				case ParseState.FracDigits:
					// The mantissa takes its sign now, so negative can hold the exponent's sign.
					if(negative) {
						mantissa = -mantissa;
						negative = false;
					}
					scale = 0;
					pos++;
					state = ParseState.Exponent;
					break;
				default:
					done = true;
					break;
				}
				break;//'e','E'
			default:
				done = true;
				break;
			}
		}
		switch(state) {
		case ParseState.Start:
		case ParseState.Sign:
			// No digit was read, so the method returns false and result is not assigned.
			pos = lastPos;
			return false;
		case ParseState.IntDigits:
		case ParseState.DecimalPoint:
		case ParseState.FracDigits:
			pos = lastPos;
			result = negative ? -mantissa : mantissa;
			return true;
		// "1e" or "1e+" returns the mantissa, with pos set back before the 'e'.
		case ParseState.Exponent:
		case ParseState.ExpSign:
			pos = lastPos;
			result = mantissa;
			return true;
		case ParseState.ExpDigits: // value ready
			// Example "-1.5e2": mantissa -1.5, exponent 2, result -150.
			result = mantissa*System.Math.Pow(10,negative ? -scale : scale);
			return true;
		default:
			return false;
		}
	}

	public static double ParseNumber(string text) {
		int pos  = 0;
		double value = 0;
		// Null text, or text only partly numeric such as "12px", throws.
		if(TryParseNumber(text,ref pos,ref value)
			&& pos == text.Length //and no more chars
			)
			return value;
		else
			throw new ArgumentException("Invalid string");
	}
	/// Converts double number into string, writes resulting string i destination StringBuilder
	public static void Write(double value, System.Text.StringBuilder dest, int digits){
		if (value < 0){
			dest.Append('-');
			value = -value;
		}
		// Math.Round accepts at most 15 decimals, hence the cap. With digits of zero or less there
		// is no rounding and no fraction, so 2.9 gives "2".
		if (digits > 0)
			value = System.Math.Round(value, System.Math.Min(digits, 15));
		int sn = 0;		// number of symbols numbers integer part
		// Integer digits are appended lowest first and reversed in place below; an integer part of
		// zero becomes "0".
		int ni = (int)value;	// string integer part
		value -= ni;                         
		while (ni > 0){
			dest.Append((char)('0'+ni%10));
			ni /= 10;
			sn += 1;
		}
		if (sn > 0){	// reverse chars
			// Swaps the outermost pair of the sn digits at the end of dest, then moves inward.
			// Example: "321" becomes "123".
			for (int i = dest.Length - 1; sn > 1; sn-=2){
				char c = dest[i];
				dest[i] = dest[i-sn+1];
				dest[i-sn+1] = c;
				i--;
			} 

		}
		else dest.Append('0');

		// writing fractional part
		if (value > 0 && digits > 0){
			dest.Append('.');
			// Every fractional digit but the last is truncated, and the last is rounded. Examples:
			// 2.5 with 3 digits is written "2.500" and then trimmed to "2.5"; -3.14159 with 2
			// digits gives "-3.14".
			for (int i = 1; i < digits; i++){
				value *= 10;
				ni = (int)value;
				dest.Append((char)('0'+ni%10));
			}
			value *= 10;
			ni = (int)System.Math.Round(value);
			dest.Append((char)('0'+ni%10));
			// Removes trailing zeros, and the point if nothing follows it. The point just written
			// always stops the scan, so earlier content of dest is never touched.
			for (int i = dest.Length - 1; i>=0; i--){
				switch (dest[i]){
					case '0':
						break;
					case '.':
						dest.Remove(i,dest.Length-i);
						i = -1; //break
						break;
					default:
						dest.Remove(++i,dest.Length-i);
						i = -1; //break
						break;
				}
			}			                                                                                              
		}
			
												   
	}

	public static string ToString(double value, int digits){
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		Write(value,sb,digits);
		return sb.ToString();
	}

	public static string ToString(double [] values, int digits, string sep){
		System.Text.StringBuilder res = new System.Text.StringBuilder();
		double val;
		// An empty array gives "".
		foreach (double item in values){

			val = (double)item;
				if (res.Length != 0){
				res.Append(sep);
			}
			Write(val, res, digits);
		}
		return res.ToString();
	}

	public static int ParseUnitIndex(string text, ref double result, params string[] units) {
		int pos = 0;
			double value = 0;
			// The unit must follow the number directly, with no space, and end the string.
			// Example: "12.5mm" with these units returns 1 and sets result to 12.5. On failure -1
			// is returned and result is left unchanged.
			if(TryParseNumber(text,ref pos,ref value)) {
				int idx = MatchLongestToken(text,ref pos,units);
				if(idx >= 0 && pos == text.Length) {
					result = value;
					return idx;
				}
			}
		return -1;
	}

	public static double ParseToPoints(string text, out string units)
		{
		double res = 0;
		// Converts to points at 72 per inch. Example: "10mm" gives 10*72/25.4, about 28.35, with
		// units "mm".
		switch(ParseUnitIndex(text,ref res,"pt","mm","cm","px","pc","in")) {
			case 0: 
				units = "pt";res = res;break;
			case 1: 
				units = "mm";res = res*72/25.4;break;
			case 2: 
				units = "cm";res = res*72/2.54;break;
			case 3: 
				units = "px";res = res*0.7443;break;
			case 4: 
				units = "pc";res = res*12;break;
			case 5: 
				units = "in";res = res*72;break;
			default: 
				throw new ArgumentException("Invalid string");
		}
		return res;
	}

	public static string ToString(double value, string units) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// Converts a point value back into the named unit and writes it with up to two decimals,
		// followed by the unit name. Example: 28.3465 with "mm" gives "10mm". "deg" takes radians,
		// so Math.PI gives "180deg". A null or unknown unit throws.
		switch(units) {
		case "mm":
			value = (value*25.4)/72;
			goto case "pt";
		case "cm":
			value = (value*2.54)/72;
			goto case "pt";
		case "px":
			value = value/0.7443;
			goto case "pt";
		case "pc":
			value = value/12;
			goto case "pt";
		case "in":
			value = value/72;
			goto case "pt";
		case "deg":
			value = value/(Math.PI/180);
			goto case "pt";
		case "":
		case "pt":
		case "rad":
			Write(value,sb,2);
			sb.Append(units);
			return sb.ToString();
		default:
			throw new ArgumentException("Unknown units");
		}
	}

	public static bool ParseBool(string text) {
		if(text==null)
			throw new ArgumentNullException("Input string is null");
		switch(text) {
		// Only the exact lowercase strings are accepted; "True" throws.
		case "true":
			return true;
		case "false":
			return false;
		default:
			throw new ArgumentException("Invalid string");
		} // switch
	} // StringToBool

	public static bool ParseBoolOrDefault(string text, bool defaultValue) {
		if(text==null || text.Length==0)
			return defaultValue;
		bool result;
		// Any exception from ParseBool yields the default.
		try {
			result = ParseBool(text);
		} catch {
			result = defaultValue;
		}  // try
		return result;
	}

	public static string ToString(bool value) {
		return value ? "true" : "false";
	} // BoolToString


public static int ParseIntOrDefault(string text, int defaultValue)
		{
			if(text==null || text.Length==0)
				return defaultValue;
			int result;
			try 
			{
				// Int32.Parse uses the current culture. Any failure, overflow included, yields the
				// default.
				result = Int32.Parse(text);
			}
			catch 
			{
				result = defaultValue;
			}  // try
			return result;
		}

	// The callers name several of the members above otherwise; these are the same members.
	public static bool Parse2(string text) { return ParseBool(text); }
	public static bool Parse2(string text, bool defaultValue) { return ParseBoolOrDefault(text, defaultValue); }
	public static double ParseDouble(string text) { return ParseNumber(text); }
	public static double ToDouble(string text) { return ParseNumber(text); }
	public static bool ParseNumber(string text, ref int pos, ref double result) { return TryParseNumber(text, ref pos, ref result); }
	public static int ParseInt32(string text, int defaultValue) { return ParseIntOrDefault(text, defaultValue); }
	public static int ToInt32(string text, int defaultValue) { return ParseIntOrDefault(text, defaultValue); }
	public static int ToInt(string text, int defaultValue) { return ParseIntOrDefault(text, defaultValue); }
	/// <summary>
	/// ParseLength with an out unit, and Parse, convert to points. ConvertLength and the
	/// ParseLength overload taking a unit list return only the unit index and leave the number
	/// unconverted.
	/// </summary>
	public static double ParseLength(string text, out string units) { return ParseToPoints(text, out units); }
	public static int ParseLength(string text, ref double result, params string[] units) { return ParseUnitIndex(text, ref result, units); }
	public static double Parse(string text, out string units) { return ParseToPoints(text, out units); }
	public static int ConvertLength(string text, ref double result, params string[] units) { return ParseUnitIndex(text, ref result, units); }
	public static string ReadListItem(string text, ref int pos) { return ReadToken(text, ref pos); }
}

}
