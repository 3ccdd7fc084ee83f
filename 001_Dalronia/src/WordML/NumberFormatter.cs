/*
 * Turns a number into text for the formats i, I, A, a and c: Roman numerals built by greedy
 * subtraction, one letter chosen by remainder, or a fixed character-reference string chosen by the
 * last decimal digit. GetString picks the conversion and returns null for any other format.
 */
using System;
using System.IO;
using System.Xml; 

namespace Dalronia.WordML
{ 
	// формат номера
	internal class NumberFormatter
	{
	    public NumberFormatter()
		{
		}

        static string[] Letters = new string[] {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

        static int[] RomanValues = new int[] {1, 4, 5, 9, 10, 40, 50, 90, 100,
            400, 500, 900, 1000};

        static string[] RomanNumerals = new string[] {"I", "IV", "V", "IX", "X", "XL", "L",  "XC", "C",
                                "CD", "D", "CM", "M"};

        /// <summary>
        /// Walks the value table from 1000 down, appending a numeral and subtracting while it still
        /// fits, otherwise stepping down; 14 gives X, then IV, so XIV, and zero or a negative
        /// number gives an empty string.
        /// </summary>
        public static string ToRoman(int number, bool lowerCase)
        {
            string result = "";
            int index = RomanValues.GetLength(0) - 1;

            while (index >= 0)
            {
                if (number >= RomanValues[index])
                {
                    result = result + RomanNumerals[index];
                    number = number - RomanValues[index];
                }
                else
                {
                    index--;
                }
            }

            if (lowerCase)
                return result.ToLower();
            else
                return result;
        }
        

        public static string ToAlphabetic(int number)
        {
            string result = "";
            result = Letters[number % Letters.Length] + result;
            return result;
        }

        public static string ToSymbol(int number) 
        {
            
            int digit = number % 10;

            if (digit == 0)
                return "&#42;";

            if (digit == 1)
                return "&#8224;";

            if (digit == 2)
                return "&#8225;";

            if (digit == 3) 
                return "&#167;";

            if (digit == 4)
                return "&#182;";

            if (digit == 5)
                return "||";

            if (digit == 6)
                return "&#124;&#124;"; 

            if (digit == 7) 
                return "&#42;&#42;";

            if (digit == 8) 
                return "&#8224;&#8224;";

            if (digit == 9)
                return "&#8225;&#8225;";

            return "&#42;";
        }

		/// <summary>
		/// A and a shift the number down by one so 1 maps to A; 27 also gives A, because only one
		/// letter is ever produced. For c the same shift makes 1 pick the digit-0 entry.
		/// </summary>
		public static string GetString (int number, string Format)
		{
            if (Format == "i")
				return ToRoman (number, true);

            if (Format == "I")
                return ToRoman (number, false);

            if (Format == "A")
				return ToAlphabetic (number - 1).ToUpper (); 

            if (Format == "a")
				return ToAlphabetic (number - 1).ToLower ();

            if (Format == "c")
				return ToSymbol (number - 1); 

			return null;
		}
	}
}
