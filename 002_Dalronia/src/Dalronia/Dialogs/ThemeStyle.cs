/*
 * Holds the text, default text, six colours and two optional delegates for a styled text field,
 * and chooses what to show in focused or unfocused display. Whether the field is enabled comes
 * from the filter delegate applied to the current text. The foreground and background getters read
 * that result to pick among the colours. Only the Text setter raises the Changed event; the other
 * setters only store their value.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Dalronia.Dialogs
{
	public class ThemeStyle 
	{
		public delegate void ChangedHandler ();

		public enum StateKind {Focused, Unfocused};

		public delegate bool TextFilter (string value);

		public delegate string TextTransform (string text);

		private TextTransform textConverter;

		private TextFilter enabledRule;
		private Color primaryColor, secondaryColor, primaryAltColor, disabledPrimaryColor, disabledAltColor, disabledSecondaryColor;
		private string defaultText, text;

		private ChangedHandler changed;

		/// <summary>
		/// The last two parameters come in a different order from their fields, so pass
		/// disabledSecondaryColor before disabledAltColor. Text, default text and both delegates
		/// start out null.
		/// </summary>
		public ThemeStyle (Color primaryColor, Color secondaryColor, Color primaryAltColor, Color disabledPrimaryColor, Color disabledSecondaryColor, Color disabledAltColor)
		{
			this.primaryColor = primaryColor; this.primaryAltColor = primaryAltColor; this.secondaryColor = secondaryColor; this.disabledPrimaryColor = disabledPrimaryColor; this.disabledSecondaryColor = disabledSecondaryColor; this.disabledAltColor = disabledAltColor;
		}

		public event ChangedHandler Changed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { changed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { changed -= value; }
		}	

		public string GetText(StateKind state) 
		{
			// Focused always returns the raw text, even when null or empty; only Unfocused falls
			// back to DefaultText and applies the converter.
			if (state == StateKind.Focused) return text;
			// The default text is returned as is and never goes through the converter.
			if (string.IsNullOrEmpty (text)) return defaultText;

			// For example, unfocused text "abc" with a converter returns the converter's result,
			// and with no converter it returns "abc".
			return textConverter == null ? text : textConverter (text);
		}

		public string ConvertText(string value) 
		{
			// Unlike GetText, this calls the converter with no null check, so TextConverter must
			// be set before it is called.
			return textConverter(value);
		}

		public Color GetForeColor (StateKind state)
		{
			// Disabled gives DisabledPrimaryColor for both states; when enabled, Focused takes
			// PrimaryAltColor and Unfocused takes DisabledAltColor.
			return ! IsEnabled ? disabledPrimaryColor : state == StateKind.Focused ? primaryAltColor : disabledAltColor;
		}
	
		public Color GetBackColor (StateKind state)
		{
			// Disabled gives SecondaryColor for both states; when enabled, Focused takes
			// PrimaryColor and Unfocused takes DisabledSecondaryColor.
			return ! IsEnabled ? secondaryColor : state == StateKind.Focused ? primaryColor : disabledSecondaryColor;
		}
	
		public string Text 
		{
			get { return text; } 
			set 
			{
				text = value;
				// The event fires on every assignment, even when the new text equals the old text.
				if (changed != null) changed ();
			}
		}

		public string DefaultText 
		{		
			get { return defaultText; }
			set { defaultText = value; }
		}

		public TextTransform TextConverter 
		{		
			get { return textConverter; }
			set { textConverter = value; }
		}

		public TextFilter EnabledRule
		{		
			get { return enabledRule; }
			set { enabledRule = value; }
		}

		public bool IsEnabled 
		{
			// Null or empty text counts as enabled, and so does text with no rule set; only
			// non-empty text with a rule asks the rule. For example, if the rule returns false for
			// "x", then GetForeColor returns DisabledPrimaryColor in both states.
			get { return string.IsNullOrEmpty (text) || enabledRule == null ? true : enabledRule(text); }
		}

		public Color PrimaryColor
		{
			get { return primaryColor; }
			set { primaryColor = value; }
		}

		public Color SecondaryColor
		{
			get { return secondaryColor; }
			set { secondaryColor = value; }
		}

		public Color PrimaryAltColor
		{
			get { return primaryAltColor; }
			set { primaryAltColor = value; }
		}

		public Color DisabledPrimaryColor
		{
			get { return disabledPrimaryColor; }
			set { disabledPrimaryColor = value; }
		}

		public Color DisabledSecondaryColor
		{
			get { return disabledSecondaryColor; }
			set { disabledSecondaryColor = value; }
		}

		public Color DisabledAltColor
		{
			get { return disabledAltColor; }
			set { disabledAltColor = value; }
		}
	}
}
