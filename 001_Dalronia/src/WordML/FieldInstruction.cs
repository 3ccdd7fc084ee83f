/*
 * Holds the state of one complex field while a WordML document is read, and turns its instruction
 * text into output values. SetState follows the begin, separate and end field characters, keeping
 * a nesting depth and a state code. ParseInstruction sorts an instruction by its leading keyword
 * into a type code and fills the options the getters expose, such as a date format, hyperlink
 * destination, case switches or database settings. ResolveField evaluates IF, MERGEFIELD, MERGEREC
 * and INCLUDEPICTURE through DocumentField. FormatDate, FormatNow and ApplyCase shape the final
 * text from the parsed options, so ParseInstruction must run first for those options to apply.
 */
using System;

namespace Dalronia.WordML
{
	/// <summary>
	/// complexField.
	/// </summary>
	internal class FieldInstruction
	{    	
		/// <summary>
		/// These codes have two roles: GetType and SetType use them as field kinds, and SetState
		/// reuses Empty, Plain and Separator as values of state. Three of them also serve as
		/// lengths in Remove calls: MergeField (10) is the length of MERGEFIELD, Date (11) of
		/// DOCPROPERTY and Author (14) of INCLUDEPICTURE.
		/// </summary>
		public const int Empty 	   = 0;
		public const int Plain      = 1;
		public const int Separator       = 2;
		public const int Page        = 3;
		public const int PageRef 		   = 4;
		public const int Hyperlink     = 5;
		public const int NumPages       = 6;
		public const int FormText       = 7;
        public const int FormCheckBox        = 8;
        public const int Reference        = 9;
		public const int MergeField 		  = 10;
		public const int Date     = 11;
		public const int Title       = 12;
		public const int Subject       = 13;
		public const int Author       = 14;
        public const int Keywords        = 15;
        public const int Description        = 16;
        public const int LastAuthor        = 17;
        public const int Revision        = 18;
        public const int TotalTime        = 19;
        public const int Created        = 20;
        public const int LastSaved        = 21;
        public const int Pages        = 22;
        public const int Words        = 23;
        public const int Characters        = 24;
        public const int Category        = 25;
        public const int Company        = 26;
        public const int HyperlinkBase        = 27;
        public const int Lines        = 28;
        public const int Paragraphs        = 29;
        public const int CharactersWithSpaces        = 30;
        public const int Version        = 31;
        public const int FileName        = 32;
        public const int FileSize		  = 33;
        public const int Manager		  = 34;
		public const int Comments 		   = 35;
		public const int Database     = 36;
		public const int Info       = 37;
		public const int AutoNum       = 38;
				
		/// <summary>
		/// Raised by each begin and lowered by each end in SetState; a value above 1 means the
		/// current field sits inside another field.
		/// </summary>
		private int nestingDepth;
		/// <summary>
		/// Set to false at the start of every ResolveField call, and to true when the instruction
		/// matches no supported keyword or an exception is thrown.
		/// </summary>
		public bool Failed;

		/// <summary>
		/// Starts in state 1 (Plain), outside any field, with type -1, the same code that
		/// ParseInstruction uses for an unrecognized instruction.
		/// </summary>
		public FieldInstruction()
		{
			state = 1;
			nestingDepth = 0;								
			type  = -1;
		}
		/// <summary>
		/// The state code, 0, 1 or 2 once SetState has run. GetFieldState and GetKind return this
		/// value too, not the field type from GetType.
		/// </summary>
		public int GetState(){
			return state;
		}
		// Other name of GetState.
		public int GetFieldState() { return GetState(); }
		// The names the paragraph, run and table writers call.
		public int GetKind() { return GetState(); }
		public int GetFieldDepth() { return GetNestingDepth(); }
		/// <summary>
		/// True only while two or more begins are open without their ends: for example, begin
		/// followed by begin gives a depth of 2.
		/// </summary>
		public bool isNestedField { get { return nestingDepth > 1; } }
		public bool IsActive { get { return Failed; } }
		/// <summary>
		/// Returns the _Toc bookmark that ParseInstruction reads from a PAGEREF instruction.
		/// </summary>
		public string GetReferenceId() { return GetTocBookmark(); }

		public int GetNestingDepth(){
			return nestingDepth;
		}

		/// <summary>
		/// Moves the state on by one field character. Begin opens a field (state Empty, depth up
		/// one), separate sets Separator, and end closes the field (Plain, depth down one) and
		/// resets type to Empty (0). Any other value, null included, only sets Plain. For the
		/// sequence begin, separate, end the depth goes 0, 1, 1, 0.
		/// </summary>
		public void SetState(string fieldCharType){
			switch(fieldCharType){
				case "begin":
					state = FieldInstruction.Empty;
					nestingDepth++;
					break;
				case "end":
					state = FieldInstruction.Plain;
					nestingDepth--;
					this.type = FieldInstruction.Empty;
					break;
				case "separate":
					state = FieldInstruction.Separator;
					break;
				default:
					state = FieldInstruction.Plain;
					break;
			}
		}

		/// <summary>
		/// With nested set to true, separate is handled like begin: it sets state Empty and also
		/// raises the depth, so begin, separate, end leaves the depth at 1. With nested set to
		/// false this is the same as the one-argument overload.
		/// </summary>
		public void SetState(string fieldCharType, bool nested) {
			if( nested == false ) {
				this.SetState(fieldCharType);
				return;
			}

			switch(fieldCharType){
				case "begin":
				case "separate":
					state = FieldInstruction.Empty;
					nestingDepth++;
					break;
				case "end":
					state = FieldInstruction.Plain;
					nestingDepth--;
					this.type = FieldInstruction.Empty;
					break;
				default:
					state = FieldInstruction.Plain;
					break;
			}
		}

		/// <summary>
		/// Evaluates a field instruction to its display text. IF, MERGEFIELD, MERGEREC and
		/// INCLUDEPICTURE are checked in that order, each by a case-sensitive prefix test on the
		/// trimmed text. Anything else, and any exception, sets Failed and returns an empty string.
		/// A null instruction returns an empty string without setting Failed.
		/// </summary>
		public string ResolveField(string instruction, WordMlReader reader) {
			Failed = false;

			try{
				if(instruction==null){					
					return  "";
				}
				
				instruction = instruction.Trim();
				
				if( instruction.StartsWith("IF") ) {
					string trueText = null;
					string falseText = null;

					string leftOperand = null;
					string rightOperand = null;

					// The code finds the last quote, then three more quotes going backwards. This
					// puts quotePos on the opening quote of the second-to-last quoted string, so
					// the final two quoted strings become the true and false texts. For IF
					// MERGEFIELD Sex = "M" "Mr" "Ms", quotePos points at the quote before Mr.
					int quotePos = instruction.LastIndexOf("\"");
					quotePos = instruction.LastIndexOf("\"", (quotePos - 1));

					quotePos = instruction.LastIndexOf("\"", (quotePos - 1));
					quotePos = instruction.LastIndexOf("\"", (quotePos - 1));

					if( quotePos != -1 ) {
						// Everything before that quote is the condition, and the rest is the
						// result pair. For the example above, the condition is IF MERGEFIELD Sex =
						// "M" and the results are "Mr" "Ms", which gives trueText Mr and falseText
						// Ms.
						string condition = instruction.Substring(0, quotePos);
						string results = (instruction.Remove(0, quotePos)).Trim();

						int trueStart = results.IndexOf("\"");
						int trueEnd = results.IndexOf("\"", (trueStart+1));

						trueText = (results.Substring((trueStart+1), (trueEnd-trueStart-1)));

						int falseStart = results.IndexOf("\"", (trueEnd+1));
						int falseEnd = results.IndexOf("\"", (falseStart+1));

						falseText = (results.Substring((falseStart+1), (falseEnd-falseStart-1)));

						// Drops the two letters IF, which leaves, for example, MERGEFIELD Sex =
						// "M".
						condition = condition.Remove(0, 2);
						condition = condition.Trim();

						// The operators are tried in the order =, <>, >, <. The <> test comes
						// before > and < because a condition containing <> also contains both of
						// those characters.
						int operatorPos = condition.IndexOf("=");

						if( operatorPos != -1 ) {
							// The left side loses its quotes and the MERGEFIELD keyword and
							// becomes a field name (Sex). The right side only loses its quotes
							// (M). Both sides are then passed to DocumentField.
							leftOperand = (condition.Substring(0, operatorPos)).Trim();
							rightOperand = (condition.Remove(0, (operatorPos+1))).Trim();

							leftOperand = leftOperand.Replace("\"", "");
							rightOperand = rightOperand.Replace("\"", "");

							leftOperand = leftOperand.Replace("MERGEFIELD", "");
							leftOperand = leftOperand.Trim();

							Dalronia.WordML.DocumentField merge1 = new Dalronia.WordML.DocumentField(leftOperand, reader);
							Dalronia.WordML.DocumentField merge2 = new Dalronia.WordML.DocumentField(rightOperand, reader);

							// A '*' in the right operand turns the test into a prefix match. The
							// prefix runs from the second character of the operand up to the '*',
							// and the left field's result is checked with StartsWith.
							int starPos = rightOperand.IndexOf("*");
							string prefix = null;

							if( starPos != -1 ) {
								prefix = (rightOperand.Substring(1, (starPos-1)));
							}

							if( prefix != null ) {
								if( merge1.GetResult().StartsWith(prefix) ) {
									return trueText;
								}
								else {
									return falseText;
								}
							}

							// Without a prefix, the two results are first compared as integers.
							// When either one does not convert, Convert.ToInt32 throws and the
							// code falls back to ordinal string equality.
							try{
								if( System.Convert.ToInt32(merge1.GetResult()) == System.Convert.ToInt32(merge2.GetResult()) ) {
									return trueText;
								}
								else {
									return falseText;
								}
							} catch(System.Exception) {}

							try{
								if( merge1.GetResult() == merge2.GetResult() ) {
									return trueText;
								}
								else {
									return falseText;
								}
							} catch(System.Exception) {}
						}

						// The <> test compares the left field's result with the literal right
						// operand, not with a DocumentField built from it. If getting the result
						// throws, the condition counts as true.
						operatorPos = condition.IndexOf("<>");

						if( operatorPos != -1 ) {
							leftOperand = (condition.Substring(0, operatorPos)).Trim();
							rightOperand = (condition.Remove(0, (operatorPos+2))).Trim();

							leftOperand = leftOperand.Replace("\"", "");
							rightOperand = rightOperand.Replace("\"", "");

							leftOperand = leftOperand.Replace("MERGEFIELD", "");
							leftOperand = leftOperand.Trim();

							Dalronia.WordML.DocumentField merge1 = new Dalronia.WordML.DocumentField(leftOperand, reader);

							try{
								if( merge1.GetResult() != rightOperand ) {
									return trueText;
								}
								else {
									return falseText;
								}
							} catch(System.Exception) {
								return trueText;
							}
						}

						// The > and < tests compare as integers when both sides convert; otherwise
						// they compare string lengths. For example, a left result of "abcd" > "ab"
						// is true because 4 > 2.
						operatorPos = condition.IndexOf(">");

						if( operatorPos != -1 ) {
							leftOperand = (condition.Substring(0, operatorPos)).Trim();
							rightOperand = (condition.Remove(0, (operatorPos+1))).Trim();

							leftOperand = leftOperand.Replace("\"", "");
							rightOperand = rightOperand.Replace("\"", "");

							leftOperand = leftOperand.Replace("MERGEFIELD", "");
							leftOperand = leftOperand.Trim();

							Dalronia.WordML.DocumentField merge1 = new Dalronia.WordML.DocumentField(leftOperand, reader);

							try{
								if( System.Convert.ToInt32(merge1.GetResult()) > System.Convert.ToInt32(rightOperand) ) {
									return trueText;
								}
								else {
									return falseText;
								}
							} catch(System.Exception) {}
							

							try{
								if( merge1.GetResult().Length > rightOperand.Length ) {
									return trueText;
								}
								else {
									return falseText;
								}
							} catch(System.Exception) {}
						}

						operatorPos = condition.IndexOf("<");

						if( operatorPos != -1 ) {
							leftOperand = (condition.Substring(0, operatorPos)).Trim();
							rightOperand = (condition.Remove(0, (operatorPos+1))).Trim();

							leftOperand = leftOperand.Replace("\"", "");
							rightOperand = rightOperand.Replace("\"", "");

							leftOperand = leftOperand.Replace("MERGEFIELD", "");
							leftOperand = leftOperand.Trim();

							Dalronia.WordML.DocumentField merge1 = new Dalronia.WordML.DocumentField(leftOperand, reader);
							
							try{
								if( System.Convert.ToInt32(merge1.GetResult()) < System.Convert.ToInt32(rightOperand) ) {
									return trueText;
								}
								else {
									return falseText;
								}
							} catch(System.Exception) {}

							try{
								if( merge1.GetResult().Length < rightOperand.Length ) {
									return trueText;
								}
								else {
									return falseText;
								}
							} catch(System.Exception) {}
						}
					}
					// Reached when no operator matches or a comparison does not return; the
					// trimmed IF text itself is returned.
					return  instruction;
				}

				if( instruction.StartsWith("MERGEFIELD") ) {
					// Cutting MergeField (10) characters removes the keyword, so MERGEFIELD "Name"
					// becomes Name, which is then resolved to that field's value.
					instruction = instruction.Remove(0, MergeField);
					instruction = instruction.Replace("\"", "");
					instruction = instruction.Trim();

					Dalronia.WordML.DocumentField merge = new Dalronia.WordML.DocumentField(instruction, reader);
					return merge.GetResult();
				}

				// Text after MERGEREC is ignored; only the record number of a DocumentField built
				// with an empty name is returned.
				if( instruction.StartsWith("MERGEREC") ) {					
					Dalronia.WordML.DocumentField merge = new Dalronia.WordML.DocumentField("", reader);
					return merge.GetRecordNumber().ToString();
				}

				if( instruction.StartsWith("INCLUDEPICTURE") ) {
					// Cutting Author (14) characters removes INCLUDEPICTURE. The rest then loses
					// its quotes, any MERGEFIELD keyword and a \* MERGEFORMAT switch, which leaves
					// the name of the merge field that holds the picture path.
					instruction = instruction.Remove(0, Author);

					instruction = instruction.Replace("\"", "");
					instruction = instruction.Trim();

					instruction = instruction.Replace("MERGEFIELD", "");
					instruction = instruction.Replace("\\* MERGEFORMAT", "");
					instruction = instruction.Trim();

					Dalronia.WordML.DocumentField merge = new Dalronia.WordML.DocumentField(instruction, reader);
					string s_path = merge.GetResult();

					// The path is wrapped in quotes unless it is already quoted, so the result is
					// an XSL-FO element such as <fo:external-graphic src="pic.png"/>.
					if( s_path.StartsWith("\"") == false ) {
						s_path = "\"" + s_path;
					}

					if( s_path.EndsWith("\"") == false ) {
						s_path = s_path + "\"";
					}

					string graphic = "<fo:external-graphic src=" + s_path + "/>";
					return graphic;
				}

				Failed = true;
				return "";
			} catch {
				Failed = true;
				return "";
			}
		}

		/// <summary>
		/// This int-returning GetType takes the place of object.GetType for calls on this class. It
		/// returns the code set by ParseInstruction or SetType: -1 when unrecognized and 0 after an
		/// end.
		/// </summary>
		public int GetType(){
			return type;
		}

		public void SetType(int fieldType){
			this.type = fieldType;
		}

		public string GetDestination(){
			return destination;
		}

		public string GetDateFormat(){
			return dateFormat;
		}

		public bool GetShowInKilobytes(){
			return showInKilobytes;
		}

		public bool GetShowInMegabytes(){
			return showInMegabytes;
		}

		public bool GetFullPath(){
			return fullPath;
		}

		public bool GetLowerCase() {
			return ss_toLowerCase;
		}

		public bool GetUpperCase() {
			return ss_toUpperCase;
		}

		public bool GetCapsWords() {
			return ss_toCaps;
		}

		public bool GetFirstCapital() {
			return ss_toFirstCap;
		}
		
		public string GetCommentText(){
			return commentText;
		}

		public string GetPath() {
			return path;
		}

		public string GetConnectionString() {
			return connectionString;
		}

		public string GetSqlQuery() {
			return sqlQuery;
		}

		public string GetSourceTable() {
			return sourceTable;
		}
	
		public string GetFilter() {
			return filter;
		}

		public string GetExtraSettings() {
			return extraSettings;
		}
		
		public string GetTocBookmark() {
			return tocBookmark;
		}

		/// <summary>
		/// Parses text as a date in the culture of the run's language and writes it with
		/// dateFormat, or with dd.MM.yyyy when no format was parsed. A language code without a
		/// hyphen is doubled into a culture name, so de becomes de-de. Without run properties or a
		/// language, en-US is used.
		/// </summary>
		public string FormatDate(RunProperties runProperties, string text){
			try{
				System.IFormatProvider provider = null;

				if( runProperties == null || runProperties.GetLanguage() == null ){
					provider = new System.Globalization.CultureInfo("EN-US", true);   
				} else {
					string s_locale = runProperties.GetLanguage().GetValue();

					if( s_locale.IndexOf("-") == -1 ){
						s_locale = s_locale + "-" + s_locale;
						provider = new System.Globalization.CultureInfo(s_locale, true);  
					}else{
						provider = new System.Globalization.CultureInfo(s_locale, true);  
					}
				}

				// NoCurrentDateDefault makes a text that holds only a time take year 1, month 1,
				// day 1 instead of the current date.
				System.DateTime parsed = System.DateTime.Parse(text, provider, 
					System.Globalization.DateTimeStyles.NoCurrentDateDefault);

				if( dateFormat == null ){
					return parsed.ToString("dd.MM.yyyy", provider);
				}

				// The am/pm in the field's format becomes tt, the .NET AM/PM designator. The
				// replaced format is stored back into dateFormat, so the change stays for later
				// calls.
				dateFormat = dateFormat.Replace("am/pm", "tt");
				return parsed.ToString(dateFormat, provider);
			}catch{
				System.IFormatProvider provider = new System.Globalization.CultureInfo("EN-US", true);   

				System.DateTime parsed = System.DateTime.Parse(text, provider, 
					System.Globalization.DateTimeStyles.NoCurrentDateDefault);

				return parsed.ToString(dateFormat, provider);
			}
		}

		/// <summary>
		/// Formats the current time the same way, but with the format passed in as destination,
		/// which hides the field of that name. A null destination gives MM/dd/yyyy.
		/// </summary>
		public string FormatNow(RunProperties runProperties, string destination){
			try{
				System.IFormatProvider provider = null;

				if( runProperties == null || runProperties.GetLanguage() == null ){
					provider = new System.Globalization.CultureInfo("EN-US", true);   
				} else {
					string s_locale = runProperties.GetLanguage().GetValue();

					if( s_locale!=null && s_locale.IndexOf("-") == -1 ) {
						s_locale = s_locale + "-" + s_locale;
						provider = new System.Globalization.CultureInfo(s_locale, true);  
					} else {
						provider = new System.Globalization.CultureInfo(s_locale, true);  
					}
				}

				if( destination == null ){
					return System.DateTime.Now.ToString("MM/dd/yyyy", provider);
				}

				destination = destination.Replace("am/pm", "tt");
				return DateTime.Now.ToString(destination, provider); 
			} catch {
				// The fallback formats with en-US; a null destination here gives the general G
				// format.
				System.IFormatProvider provider = new System.Globalization.CultureInfo("EN-US", true);   
				return System.DateTime.Now.ToString(destination, provider); 
			}
		}

		/// <summary>
		/// Same as the overload above, except that the format is the dateFormat parsed from the
		/// instruction, and its am/pm replacement is written back to the field.
		/// </summary>
		public string FormatNow(RunProperties runProperties){
			try{
				System.IFormatProvider provider = null;

				if( runProperties == null || runProperties.GetLanguage() == null ){
					provider = new System.Globalization.CultureInfo("EN-US", true);   
				} else {
					string s_locale = runProperties.GetLanguage().GetValue();

					if( s_locale!=null && s_locale.IndexOf("-") == -1 ) {
						s_locale = s_locale + "-" + s_locale;
						provider = new System.Globalization.CultureInfo(s_locale, true);  
					} else {
						provider = new System.Globalization.CultureInfo(s_locale, true);  
					}
				}

				if( dateFormat == null ){
					return System.DateTime.Now.ToString("MM/dd/yyyy", provider);
				}

				dateFormat = dateFormat.Replace("am/pm", "tt");
				return DateTime.Now.ToString(dateFormat, provider); 
			} catch {
				System.IFormatProvider provider = new System.Globalization.CultureInfo("EN-US", true);   
				return System.DateTime.Now.ToString(dateFormat, provider); 
			}
		}

		/// <summary>
		/// Applies the case switches in the order lower, upper, Caps, FirstCap, so with both lower
		/// and upper set the text ends up in upper case. A null text returns null. Caps and
		/// FirstCap skip texts of one character.
		/// </summary>
		public string ApplyCase(string text){
			char[] separators = {'.',',',' '};

			if( text==null ){
				return null;
			}

			if( ss_toLowerCase ){
				text = text.ToLower();
			}

			if( ss_toUpperCase ){
				text = text.ToUpper();
			}

			if( ss_toCaps && text.Length>1 ){
				string first = text[0].ToString().ToUpper();
				text = first + text.Remove(0,1);

				// For a path such as c:\docs\my file.doc, the scan starts at :\ and uppercases the
				// letter after each backslash. Without :\ the scan starts from 0, so a backslash
				// at index 0 is not found.
				int pos = text.IndexOf(":\\");

				if( pos==-1 ){
					pos = 0;
				}
				
				// When IndexOf finds no more backslashes, pos is -1, so this step touches index 0,
				// which is already uppercase, before the loop ends.
				while( pos!=-1 ){
					pos = text.IndexOf("\\", (pos+1));

					if( pos+1 < text.Length ){
						string upper = text[pos+1].ToString().ToUpper();

						text = text.Remove((pos+1),1);
						text = text.Insert((pos+1),upper);
					}
				}

				// Next, the letter after each period, comma or space is uppercased, with the
				// search starting at index 1. Traced from start to end, c:\docs\my file.doc
				// becomes C:\Docs\My File.Doc.
				for( int i=0; i<separators.Length; i++ ){
					pos = 0;

					while( pos!=-1 ){
						pos = text.IndexOf(separators[i], (pos+1));

						if( pos+1 < text.Length ){
							string upper = text[pos+1].ToString().ToUpper();

							text = text.Remove((pos+1),1);
							text = text.Insert((pos+1), upper);
						}
					}
				}
			}

			if( ss_toFirstCap && text.Length>1 ){
				string first = text[0].ToString().ToUpper();
				text = first + text.Remove(0,1);
			}
			return text;
		}

		/// <summary>
		/// Sorts an instruction by its leading keyword, compared case-insensitively, and sets type
		/// plus that field's options. The first branch that matches returns. The order of keywords
		/// matters wherever one name starts with another.
		/// </summary>
		public void ParseInstruction(string instruction){
			// ResetFormatting clears the case switches, the comment text, the full path flag and
			// the database settings. It does not clear type, destination, dateFormat, filter,
			// tocBookmark or the file size flags, which keep earlier values until a branch sets
			// them. The hyperlink continuation below depends on destination surviving.
			this.ResetFormatting();

			// The text is kept as given so that an unrecognized instruction is stored untouched in
			// RawInstruction.
			string org = instruction;

			if( instruction==null ){
				return;
			}

			instruction = instruction.Trim();

			// The DOCPROPERTY prefix, like INFO below, is cut, and the remaining property name
			// goes through the same branches. So DOCPROPERTY Title sets type Title.
			if( instruction.ToUpper().StartsWith("DOCPROPERTY") ){
				instruction = instruction.Remove(0, Date);
				instruction = instruction.Trim();
			}

			if( instruction.ToUpper().StartsWith("INFO") ){
				instruction = instruction.Remove(0, 4);
				instruction = instruction.Trim();
			}

			if( instruction.ToUpper().StartsWith("DATABASE") ){
				type = Database;
				instruction = instruction.Remove(0, 8);

				// Each switch is found as backslash, letter, space, quote, which is four
				// characters. Its value therefore starts at the switch position plus 4 and ends at
				// the next quote, after which the switch and its value are cut from the text. The
				// \d switch gives path, \s gives sqlQuery, \l gives sourceTable and \b gives
				// filter.
				int dPos = instruction.IndexOf("\\d \"");

				if( dPos != -1 ) {
					int dEnd = instruction.IndexOf("\"", (dPos+4));

					path = (instruction.Substring((dPos+4), (dEnd-dPos-4))).Trim();

					instruction = instruction.Remove(dPos, (dEnd-dPos+1));
					instruction = instruction.Trim();
				}

				int cPos = instruction.IndexOf("\\c \"");
				int sPos = instruction.IndexOf("\\s \"");

				// The connection string runs up to the start of \s rather than to the next quote,
				// so escaped quotes inside it are kept. Each \" is unescaped and the closing quote
				// is dropped, so \c "DSN=a" \s "SELECT 1" gives DSN=a. With no \s, the whole
				// remaining instruction is taken.
				if( cPos !=  -1 ) {
					if( sPos != -1 ) {
						connectionString = (instruction.Substring((cPos+4), (sPos-cPos-4)));
						instruction = instruction.Remove(cPos, (sPos-cPos));
					} else {
						connectionString = instruction.Trim();
						instruction = "";
					}

					connectionString = connectionString.Replace("\\\"", "\"");
					connectionString = connectionString.Trim();
					connectionString = connectionString.Remove((connectionString.Length-1),1);
				}
				
				// The \s position is searched for again because removing the \c part shifted the
				// text.
				sPos = instruction.IndexOf("\\s \"");

				if( sPos != -1 ) {
					int sEnd = instruction.IndexOf("\"", (sPos+4));

					sqlQuery = (instruction.Substring((sPos+4), (sEnd-sPos-4))).Trim();

					instruction = instruction.Remove(sPos, (sEnd-sPos+1));
				}

				int lPos = instruction.IndexOf("\\l \"");

				if( lPos != -1 ){
					int lEnd = instruction.IndexOf("\"", (lPos+4));

					sourceTable = (instruction.Substring((lPos+4), (lEnd-lPos-4))).Trim();

					instruction = instruction.Remove(lPos, (lEnd-lPos+1));
				}	

				int bPos = instruction.IndexOf("\\b \"");

				if( bPos != -1 ) {
					int bEnd = instruction.IndexOf("\"", (bPos+4));

					filter = (instruction.Substring((bPos+4), (bEnd-bPos-4))).Trim();

					instruction = instruction.Remove(bPos, (bEnd-bPos+1));
				}

				return;
			}

			if( instruction.ToUpper().StartsWith("PAGEREF") ){
				// Type 4 is PageRef; the bookmark search for _toc ignores case.
				type = 4;

				//PAGEREF _Toc501686153 \h 
				int pos = instruction.ToLower().IndexOf("_toc");
				// The bookmark runs from "_Toc" to the next space or to the end of the
				// instruction, e.g. "PAGEREF _Toc501686153 \h ".
				int end = instruction.IndexOf(" ", (pos+1));
				if( end == -1 ){
					end = instruction.Length;
				}

				tocBookmark = instruction.Substring(pos, (end-pos));

				return;
			}

			// PAGEREF is matched above and PAGES is left to the document property branch further
			// down, so only a plain PAGE field gets type 3 (Page).
			if( instruction.ToUpper().StartsWith("PAGE") && !instruction.ToUpper().StartsWith("PAGES") ){
				type = 3; 
				return;
			}

			// Codes 6, 7 and 8 are NumPages, FormText and FormCheckBox.
			if( instruction.ToUpper().StartsWith("NUMPAGES") ){
				type = 6; 
				return;
			}

			if( instruction.ToUpper().StartsWith("FORMTEXT") ){
				type = 7; 
				return;
			}

			if( instruction.ToUpper().StartsWith("FORMCHECKBOX") ){
				type = 8; 
				return;
			}

			// TIME, DATE and CURRENTDATE all get type Date (11). The format is the first quoted
			// text; without a pair of quotes dateFormat stays null and the formatters use their
			// default patterns.
			if( instruction.ToUpper().StartsWith("TIME") || instruction.ToUpper().StartsWith("DATE") || instruction.ToUpper().StartsWith("CURRENTDATE") ){
				//DATE \@ "MM/dd/yyyy"
				dateFormat = null;
				type = Date;

				int start = instruction.IndexOf("\"");
				int end = instruction.IndexOf("\"", (start+1));

				if( end != -1 ){
					dateFormat = instruction.Substring((start+1), (end-start-1));
				}

				return;
			}

			// Once destination is set, every later instruction of the same hyperlink field that
			// reaches this point is appended to it. This lets a hyperlink target be split across
			// several instruction texts.
			if( instruction.ToUpper().StartsWith("HYPERLINK") || (destination!=null && type==Hyperlink) ){
				// Type 5 is Hyperlink. The nine letters of HYPERLINK are cut and the quotes
				// stripped, so HYPERLINK "page.htm" gives page.htm. This inner test is
				// case-sensitive, unlike the outer one.
				if (instruction.StartsWith("HYPERLINK")){
					type = 5;
					destination = instruction.Remove(0,9).Trim().Replace("\"", "");
				} else {
					destination = destination + instruction;
				}
				return;
			}

			// The case switches are found by a substring search anywhere in the lowercased
			// instruction. Several can be set at once, and FirstCap does not also set Caps,
			// because firstcap does not contain caps. ApplyCase applies them in its fixed order.
			if( instruction.ToUpper().StartsWith("TITLE") ){
				type = Title;			

				//TITLE \* lower /* MERGEFORMAT  */""

				if( instruction.ToLower().IndexOf("lower")!=-1 ){
					//Lower - все буквы в нижнем регистре
					ss_toLowerCase = true;
				}

				if( instruction.ToLower().IndexOf("upper")!=-1 ){
					//Upper - все буквы в верхнем регистре
					ss_toUpperCase = true;
				}

				if( instruction.ToLower().IndexOf("caps")!=-1 ){
					//Caps - первые после точек, запятых и других знаков препинания отдельный символ в верхнем регистре
					ss_toCaps = true;
				}

				if( instruction.ToLower().IndexOf("firstcap")!=-1 ){
					//FirstCap - только первая буква в верхнем регистре
					ss_toFirstCap = true;
				}

				return;
			}

			if( instruction.ToUpper().StartsWith("SUBJECT") ){
				type = Subject;

				if( instruction.ToLower().IndexOf("lower")!=-1 ){
					//Lower - все буквы в нижнем регистре
					ss_toLowerCase = true;
				}

				if( instruction.ToLower().IndexOf("upper")!=-1 ){
					//Upper - все буквы в верхнем регистре
					ss_toUpperCase = true;
				}

				if( instruction.ToLower().IndexOf("caps")!=-1 ){
					//Caps - первые после точек, запятых и других знаков препинания отдельный символ в верхнем регистре
					ss_toCaps = true;
				}

				if( instruction.ToLower().IndexOf("firstcap")!=-1 ){
					//FirstCap - только первая буква в верхнем регистре
					ss_toFirstCap = true;
				}
			
				return;
			}

			if( instruction.ToUpper().StartsWith("AUTHOR") ){
				type = Author;

				if( instruction.ToLower().IndexOf("lower")!=-1 ){
					//Lower - все буквы в нижнем регистре
					ss_toLowerCase = true;
				}

				if( instruction.ToLower().IndexOf("upper")!=-1 ){
					//Upper - все буквы в верхнем регистре
					ss_toUpperCase = true;
				}

				if( instruction.ToLower().IndexOf("caps")!=-1 ){
					//Caps - первые после точек, запятых и других знаков препинания отдельный символ в верхнем регистре
					ss_toCaps = true;
				}

				if( instruction.ToLower().IndexOf("firstcap")!=-1 ){
					//FirstCap - только первая буква в верхнем регистре
					ss_toFirstCap = true;
				}

				return;
			}

			if( instruction.ToUpper().StartsWith("KEYWORDS") ){
				type = Keywords; 
				return;
			}

			if( instruction.ToUpper().StartsWith("DESCRIPTION") ){
				type = Description; 
				return;
			}

			// LASTSAVEDBY is tested here, before LASTSAVED below, because LASTSAVED would also
			// match it.
			if( instruction.ToUpper().StartsWith("LASTAUTHOR") || instruction.ToUpper().StartsWith("LASTSAVEDBY") ){
				type = LastAuthor; 
				return;
			}

			if( instruction.ToUpper().StartsWith("REVISION") ){
				type = Revision; 
				return;
			}

			if( instruction.ToUpper().StartsWith("TOTALTIME") || instruction.ToUpper().StartsWith("TOTALEDITINGTIME") ){
				type = TotalTime; 
				return;
			}

			// Unlike the DATE branch, this one does not clear dateFormat first, so without a
			// quoted format the value from an earlier instruction stays.
			if( instruction.ToUpper().StartsWith("CREATED") || instruction.ToUpper().StartsWith("CREATEDATE") ){
				//CREATEDATE  \@ "MM/dd/yyyy"

				type = Created;

				int start = instruction.IndexOf("\"");
				int end = instruction.IndexOf("\"", (start+1));

				if( end != -1 ) {
					dateFormat = instruction.Substring((start+1), (end-start-1));
				}

				return;
			}

			if( instruction.ToUpper().StartsWith("LASTSAVED") ){
				type = LastSaved; 
				return;
			}

			// Reached only for PAGES, because the PAGE branch above skips it.
			if( instruction.ToUpper().StartsWith("PAGES") ){
				type = Pages; 
				return;
			}

			if(	instruction.ToUpper().StartsWith("WORDS") || instruction.ToUpper().StartsWith("NUMWORDS") ){
				type = Words; 
				return;
			}

			// CHARACTERSWITHSPACES is tested before CHARACTERS, which is a prefix of it.
			if( instruction.ToUpper().StartsWith("CHARACTERSWITHSPACES") ){
				type = CharactersWithSpaces; 
				return;
			}

			if( instruction.ToUpper().StartsWith("CHARACTERS") || instruction.ToUpper().StartsWith("NUMCHARS") ){
				type = Characters; 
				return;
			}

			if( instruction.ToUpper().StartsWith("CATEGORY") ){
				type = Category; 
				return;
			}

			if( instruction.ToUpper().StartsWith("COMPANY") ){
				type = Company; 
				return;
			}

			if( instruction.ToUpper().StartsWith("HYPERLINKBASE") ){
				type = HyperlinkBase; 
				return;
			}

			if( instruction.ToUpper().StartsWith("LINES") ){
				type = Lines; 
				return;
			}

			if( instruction.ToUpper().StartsWith("PARAGRAPHS") ){
				type = Paragraphs; 
				return;
			}

			if( instruction.ToUpper().StartsWith("VERSION") ){
				type = Version; 
				return;
			}

			if( instruction.ToUpper().StartsWith("FILENAME") ){
				type = FileName;

				// The \p switch, matched case-sensitively, sets fullPath.
				if( instruction.IndexOf("\\p")!=-1 ){
					fullPath = true;
				}

				if( instruction.ToLower().IndexOf("lower")!=-1 ){
					//Lower - все буквы в нижнем регистре
					ss_toLowerCase = true;
				}

				if( instruction.ToLower().IndexOf("upper")!=-1 ){
					//Upper - все буквы в верхнем регистре
					ss_toUpperCase = true;
				}

				if( instruction.ToLower().IndexOf("caps")!=-1 ){
					//Caps - первые после точек, запятых и других знаков препинания отдельный символ в верхнем регистре
					ss_toCaps = true;
				}

				if( instruction.ToLower().IndexOf("firstcap")!=-1 ){
					//FirstCap - только первая буква в верхнем регистре
					ss_toFirstCap = true;
				}

				return;
			}

			if( instruction.ToUpper().StartsWith("FILESIZE") ){
				type = FileSize;

				// The \k switch selects kilobytes and \m selects megabytes; when both are present,
				// kilobytes wins. ResetFormatting does not clear these flags.
				if( instruction.IndexOf("\\k")!=-1 ){
					showInKilobytes = true;
				}

				if( instruction.IndexOf("\\m")!=-1 ){
					showInMegabytes = true;
				}

				if( showInKilobytes==true && showInMegabytes==true ){
					showInMegabytes = false;
				}

				return;
			}

			if( instruction.ToUpper().StartsWith("MANAGER") ){
				type = Manager; 
				return;
			}

			if( instruction.ToUpper().StartsWith("COMMENTS") ){
				type = Comments; 

				//COMMENTS  \* lower /* MERGEFORMAT */
				
				int start = instruction.IndexOf("\"");
				int end = instruction.IndexOf("\"", (start+1));

				if( end != -1 ){
					commentText = instruction.Substring((start+1), (end-start-1));
				}

				if( instruction.ToLower().IndexOf("lower")!=-1 ){
					//Lower - все буквы в нижнем регистре
					ss_toLowerCase = true;
				}

				if( instruction.ToLower().IndexOf("upper")!=-1 ){
					//Upper - все буквы в верхнем регистре
					ss_toUpperCase = true;
				}

				if( instruction.ToLower().IndexOf("caps")!=-1 ){
					//Caps - первые после точек, запятых и других знаков препинания отдельный символ в верхнем регистре
					ss_toCaps = true;
				}

				if( instruction.ToLower().IndexOf("firstcap")!=-1 ){
					//FirstCap - только первая буква в верхнем регистре
					ss_toFirstCap = true;
				}				
				
				return;
			}

			//<w:instrText xml:space="preserve">AUTONUM   \* MERGEFORMAT</w:instrText>
			if( instruction.ToUpper().StartsWith("AUTONUM") ){
				type = AutoNum; 
				return;
			}

			// No keyword matched, so type -1 marks the instruction as unrecognized and the
			// original, untrimmed text is kept.
			type = -1;
			RawInstruction = org;
		}

		/// <summary>
		/// Sets sqlQuery, sourceTable, path and connectionString to null, while their initializers
		/// below are empty strings, so the getters can return either.
		/// </summary>
		public void ResetFormatting() {
			ss_toLowerCase = false;
			ss_toUpperCase = false;
			ss_toCaps = false;
			ss_toFirstCap = false;
			commentText = "";
			fullPath = false;

			sqlQuery = null;
			sourceTable = null;
			path = null;
			connectionString = null;
			extraSettings = null;
		}

		/// <summary>
		/// The field state from SetState: 0 after begin, 1 outside a field or after end, and 2
		/// after separate.
		/// </summary>
		private int state 	= 1;

		/// <summary>
		/// The original text of the last instruction that matched no keyword.
		/// </summary>
		public string RawInstruction	= "";

		/// <summary>
		/// The field kind code from the constants above, or -1 when it is unknown.
		/// </summary>
		private int type 		= -1;

		/// <summary>
		/// The target of a HYPERLINK field. A non-null value, together with type Hyperlink, also
		/// lets later instruction pieces be appended to it.
		/// </summary>
		private string destination 	= null;
		private string dateFormat 		= null;

		bool showInKilobytes 		= false;
		bool showInMegabytes 			= false;
		bool fullPath 	= false;
		bool ss_toLowerCase 	= false;
		bool ss_toUpperCase	= false;
		bool ss_toCaps	= false;
		bool ss_toFirstCap	= false;

		string commentText 	= "";

		string path 		= "";
		string connectionString 	= "";

		string sqlQuery 			= "";
		string sourceTable 			= "";
		string filter 	= "";
		string extraSettings 	= "";
		string tocBookmark 		= "";
	}
}
