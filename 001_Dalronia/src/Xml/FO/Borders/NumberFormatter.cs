using FoTextAttribute = Dalronia.Xml.IStringAttribute;
namespace Dalronia.Xml.FO.Borders {
	using System;
	using System.Collections;
	using Dalronia.Xml.FO.Formatting;
	/// <summary>
	/// Summary description for Numbering
	/// </summary>
	internal class NumberFormatter {
		/// <summary>
		/// Shared by all instances and filled lazily on first use; the load runs again while the
		/// table stays empty.
		/// </summary>
		static Hashtable alphabets=new Hashtable();
		/// <summary>
		/// Values ascend and pair by index with romanDigits; ToRoman walks both from the end, so
		/// the two arrays must stay aligned and sorted.
		/// </summary>
		static int [] romanValues=new int[] {1,4,5,9,10,40,50,90,100,400,500,900,1000};
		static string [] romanDigits=new String[] {"I","IV","V","IX","X","XL","L","XC","C","CD","D","CM","M"};			
		private string alphabet;
		public string Format;
		public string Suffix="";
		private string groupingSeparator;
		private int groupingSize;
		public string Prefix="";
		private string country;
		public string Language;
		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public NumberFormatter(FoOptions config) {
			Format="1";
			// Non-empty default separator with size 3, so grouping applies unless a format element
			// overrides it.
			groupingSeparator="<->";
			groupingSize=3;
			country="none";
			Language="none";
			alphabet="";
			InitAlphabet(config);
		}
		/// <summary>
		/// Конструктор, использующий информцаию из xml-описания нумератора
		/// </summary>
		/// <param name="element">Аотрибуты xml-описания формата нумератора</param>
		public NumberFormatter(Dalronia.Xml.FO.Formatting.Elements.FoElement element,FoOptions config) {
			Format=((FoTextAttribute)element[XslFoSchema.Format]).Value;
			SplitFormat();
			groupingSeparator=((FoTextAttribute)element[XslFoSchema.GroupingSeparatorAttribute]).Value;
			groupingSize=(int)element[XslFoSchema.GroupingSizeAttribute].ToLength(null,0.0).Value;
			country=((FoTextAttribute)element[XslFoSchema.CountryAttribute]).Value;
			Language=((FoTextAttribute)element[XslFoSchema.LanguageAttribute]).Value;
			alphabet="";
			InitAlphabet(config);
		}
		/// <summary>
		/// Инициализировать строку алфавита согласно выбранному языку
		/// </summary>
		private void InitAlphabet(FoOptions config) {
			string key;
			// The lookup key is "language_country" in lower case, taking config defaults for any
			// part left as "none".
			if (Language!="none") key=Language.ToLower();
			else key=config.DefaultLanguage.ToLower();
			if (country!="none") key=key+"_"+country.ToLower();
			else key=key+"_"+config.DefaultCountry.ToLower();
			if (alphabets.Count==0) alphabets=Dalronia.Unicode.Hyphenator.GetAlphabets();
			// If the key is not found, alphabet stays empty and alphabetic formats fall back to
			// decimal.
			if (alphabets.ContainsKey(key)) alphabet=alphabets[key] as string;
		}
		/// <summary>
		/// Сгенерировать строку римских цифр 
		/// </summary>
		/// <param name="number">Число</param>
		/// <param name="lowerCase">
		/// Сгенерировать строку цифр строчными латинскими буквами
		/// </param>
		/// <returns>Строка, содержащая число в римской записи</returns>
		/// <remarks>используются латинские буквы</remarks>
		static string ToRoman(int number, bool lowerCase) {
			string roman="";
			// Greedy: the index drops only when the value no longer fits, so 1994 gives M, CM, XC,
			// IV. Zero or negative input yields an empty string.
			for(int i=romanValues.GetLength(0)-1; i>=0; ) {
				if(number>=romanValues[i]) {
					roman+=romanDigits[i];
					number-=romanValues[i];
				}
				else i--;
			}
			if(!lowerCase) return roman;
			else return roman.ToLower();
		}
		/// <summary>
		/// Сгенерировать строку из десятичного числа, разделив его на группы разделителем
		/// </summary>
		/// <param name="number">Число</param>
		/// <returns>Строка из десятичного числа, разделенного на группы разделителем</returns>
		/// <remarks>Используется разделитель groupingSeparator и группа groupingSize</remarks>
		private string ToGroupedDecimal(int number) {
			// Zero formats as an empty string, not "0"; GetString pads only non-empty results, so
			// page zero prints just prefix and suffix.
			if (number==0) return "";
			string strNumber=number.ToString();
			if (groupingSeparator.Length != 0 && groupingSize>0) {
				string newnumber="";
				// Builds whole groups from the right; the separator goes before a group only if
				// digits remain to its left. With size 3, 1234567 gives "1,234,567" for separator
				// ",".
				for (int i=0; i<strNumber.Length/groupingSize; i++)
					newnumber=(((i+1)*groupingSize<strNumber.Length)?groupingSeparator:"")
						+strNumber.Substring(strNumber.Length-(i+1)*groupingSize, groupingSize)
						+newnumber;
				// Leading partial group, empty when the length is a multiple of groupingSize, so
				// no separator is left at the front.
				newnumber=strNumber.Substring(0, strNumber.Length%groupingSize)+newnumber;
				strNumber=newnumber;
			}
			return strNumber;
		}
		/// <summary>
		/// Генерирует строку для алфавитной записи числа
		/// </summary>
		/// <param name="number">Число</param>
		/// <returns>Строка, содержащая в алфавитной записи число</returns>
		private string ToAlphabetic(int number) {
			if (number<=0) return "";
			// An alphabet of zero or one letter cannot act as a base, so decimal output is used
			// instead.
			if (alphabet.Length==0 || alphabet.Length<=1) return ToGroupedDecimal(number);
			string aAS="";
			while (number>0) {
				// Bijective base-N numbering with index 0 as the first letter: for a 26-letter
				// alphabet, 1 gives the first letter, 26 the last and 27 two first letters.
				number--;
				aAS=alphabet[number%alphabet.Length]+aAS;
				number/=alphabet.Length;
			}
			return aAS;
		}
		/// <summary>
		/// Выделить из Format префикс и суффикс
		/// </summary>
		private void SplitFormat() {
			// Only the first format token found is kept; text before it becomes Prefix, text after
			// it Suffix. With no token, Format and the affixes stay as they were.
			for (int i=0; i<Format.Length; i++) {
				switch (Format[i]) {
					case 'i':
						Prefix=Format.Substring(0, i);
						Suffix=Format.Substring(i+1, Format.Length-i-1);
						Format="i";
						return;
					case 'I':
						Prefix=Format.Substring(0, i);
						Suffix=Format.Substring(i+1, Format.Length-i-1);
						Format="I";
						return;
					case 'a':
						Prefix=Format.Substring(0, i);
						Suffix=Format.Substring(i+1, Format.Length-i-1);
						Format="a";
						return;
					case 'A':
						Prefix=Format.Substring(0, i);
						Suffix=Format.Substring(i+1, Format.Length-i-1);
						Format="A";
						return;
					case '1':
						// Leading zeros before '1' belong to the token and set the minimum width:
						// "(001)" gives Prefix "(", Format "001", Suffix ")".
						int z=i-1;
						while (z >= 0) {
							if (Format[z]!='0') break;
							z--;
						}
						Prefix=Format.Substring(0, z+1);
						Suffix=Format.Substring(i+1, Format.Length-i-1);
						Format=Format.Substring(z+1, i-z);
						return;
				}
			}
		}
		/// <summary>
		/// Сгенерировать значение нумератора для числа на основе формата нумератора Format
		/// </summary>
		public string GetString(int number) {
			if (Format.Length==0) return number.ToString();

			string str;
			// Matches "1" or zero-padded forms such as "001"; the width is Format.Length.
			if (Format[Format.Length-1]=='1'&&Format.TrimStart('0').Length==1) {
				str=ToGroupedDecimal(number);
				// Pads to the token width, so 7 with "001" gives "007"; the separator counts in
				// the length when grouping applies.
				if (str.Length>0&&str.Length<Format.Length) str=str.PadLeft(Format.Length, '0');
				return Prefix+str+Suffix;
			} else if (Format=="i") {
				return Prefix+ToRoman(number, true)+Suffix;
			} else if (Format=="I") {
				return Prefix+ToRoman(number, false)+Suffix;
			} else if (Format=="A") {
				return Prefix+ToAlphabetic(number).ToUpper()+Suffix;
			} else if (Format=="a") {
				return Prefix+ToAlphabetic(number).ToLower()+Suffix;
			} else {
				return Prefix+ToGroupedDecimal(number)+Suffix; 
			}
		}
	}
}
