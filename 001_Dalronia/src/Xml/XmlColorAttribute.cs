/*
 * Turns the text of an XML color attribute into red, green and blue fractions between 0 and 1, a
 * transparency flag and, for rgb-icc values, a profile name and extra components. Parse is the
 * entry point: it resolves null, "inherit" and "0mm" through the loader's scoped attribute stack,
 * then dispatches on the form of the text: the keyword transparent, '#' hex, rgb(), rgb-icc(), a
 * named color, bare hex, system-color(), or a space-separated list whose first word is parsed
 * again. Invalid input logs a warning in the loader's log and mostly falls back through
 * InitDefaults, which marks the color transparent. The read-only properties, ToString, ToColor and
 * ToSystemColor expose whatever state the last Parse call or the component constructor left
 * behind.
 */
using System;
using System.Globalization;
using System.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Color = System.Drawing.Color;
using SystemColors = System.Drawing.SystemColors;

namespace Dalronia.Xml
{
	/// <exclude/>
	internal class XmlColorAttribute : XmlAttribute
	{
		#region Public Fields

		/// <summary>
		/// Set to -1 by InitDefaults when the color falls back to its defaults.
		/// </summary>
		public int Index;
		/// <summary>
		/// Set to an empty string by InitDefaults.
		/// </summary>
		public string Label;

		#endregion

		#region Protected Fields

		/// <summary>
		/// Red, green and blue components. While a named or bare-hex value is being read, Parse
		/// holds them on a 0-255 scale, but it divides them by 255 before returning; the component
		/// constructor stores its arguments unchanged.
		/// </summary>
		protected double RedValue;
		protected double GreenValue;
		protected double BlueValue;

		/// <summary>
		/// True for the keyword transparent, when the component constructor got alpha 0, or after
		/// InitDefaults ran on a missing or invalid value; IsTransparent, ToColor and ToString all
		/// read it.
		/// </summary>
		protected bool TransparentFlag;

		/// <summary>
		/// Set only by the rgb-icc branch of Parse, and only when at least five arguments are
		/// present.
		/// </summary>
		protected bool IccFlag;
		/// <summary>
		/// Number of rgb-icc arguments after the profile name, that is the argument count minus
		/// four; rgb-icc(1,0,0,p,0.2,0.4) gives 2.
		/// </summary>
		protected int ExtraCount;
		/// <summary>
		/// Extra ICC component values, boxed doubles in [0,1], appended in argument order by Parse;
		/// InitDefaults replaces it with a new empty list.
		/// </summary>
		protected ArrayList ExtraValues;
		/// <summary>
		/// The fourth rgb-icc argument, kept exactly as split, including any spaces around it;
		/// ToString picks its output form by whether this is null.
		/// </summary>
		protected string ProfileNameValue;

		#endregion

		#region Constructors

		/// <summary>
		/// The loader constructors forward to XmlAttribute; the loader given here is the context
		/// whose result stack, warning log and error locations Parse uses.
		/// </summary>
		public XmlColorAttribute(XmlLoader context)
			: base(context)
		{
		}

		public XmlColorAttribute(XmlLoader context, string value)
			: base(context, value)
		{
		}

		public XmlColorAttribute(XmlLoader context, string value, string name)
			: base(context, value, name)
		{
		}

		public XmlColorAttribute(XmlLoader context, string value, bool flag)
			: base(context, value, flag)
		{
		}

		/// <summary>
		/// Builds a color straight from components with no loader, so no inheritance lookup and no
		/// warning logging take place.
		/// </summary>
		public XmlColorAttribute(double red, double green, double blue, double alpha)
			: base((XmlLoader)null)
		{
			// Components are stored as given, with no scaling or clamping; ToColor and
			// ToSystemColor expect fractions in [0,1], as Parse produces.
			RedValue = red;
			GreenValue = green;
			BlueValue = blue;
			// Alpha itself is not kept: 0 makes the color transparent, and any other value, even
			// 0.5, leaves it fully opaque.
			TransparentFlag = (alpha == 0);
		}

		#endregion

		/// <summary>
		/// The result has alpha 0 for a transparent color and 1 otherwise.
		/// </summary>
		public IColor ToColor(FontProvider fontProvider)
		{
			return new RgbColor(Red, Green, Blue, (IsTransparent ? 0 : 1));
		}

		/// <summary>
		/// The given alpha applies only to an opaque color; a transparent one always yields alpha
		/// 0, so passing 0.5 still gives 0.
		/// </summary>
		public IColor ToColor(FontProvider fontProvider, double alpha)
		{
			return new RgbColor(Red, Green, Blue, (IsTransparent ? 0 : alpha));
		}

		#region Protected Methods

		/// <summary>
		/// The syntax checks run in a fixed order; rgb-icc( does not start with rgb(, so testing
		/// rgb( first does not capture it.
		/// </summary>
		protected override void Parse(string value)
		{
			// Null, inherit and 0mm all mean that the value is taken from the scoped attribute
			// stack under this attribute's name.
			if (value == null || value == "0mm" || value == "inherit")
			{
				// The stack holds attribute values already in scope; Get returns the text stored
				// for attributeName, which may be null or empty.
				ScopedAttributeStack stack = context.GetResult();
				value = stack.Get(attributeName);
				
				// When an inherited value exists, the enabled flag is cleared and parsing goes on
				// with that text; otherwise defaults are installed, leaving the color transparent.
				if (value != null && value.Length != 0)
				{
					enabled = false;
				}
				else
				{
					this.InitDefaults();
				}
				// Inheritance found nothing, so the state set by InitDefaults stands and there is
				// nothing left to parse.
				if (value == null || value.Length == 0)
					return;
			}
			// Trimming comes before the keyword test, so ' transparent ' still matches; this
			// comparison is case-sensitive, unlike the named colors further down.
			value = value.Trim();
			// The flag is overwritten for every value, so an earlier transparent state is cleared
			// unless a later failure path calls InitDefaults again.
			TransparentFlag = value.Equals("transparent");
			if (TransparentFlag == true)
				return;

			// A leading '#' selects hexadecimal notation; each digit is checked by hand before
			// int.Parse with HexNumber sees it.
			if (value[0] == '#')
			{
                // The '#' is removed and the rest trimmed, so '# f80' is read like '#f80'.
                string hex = value.Remove(0, 1);
				hex = hex.Trim();
				// Three-digit form: each digit is doubled, so #f80 becomes ff, 88 and 00, giving
				// 255/255 = 1, 136/255 ≈ 0.533 and 0.
				if (hex.Length == 3)
				{
					bool valid = true;
					for (int i = 0; i < 3; i++)
					{
						if ((hex[i] < '0' || hex[i] > '9') &&
							(hex[i] < 'A' || hex[i] > 'F') &&
							(hex[i] < 'a' || hex[i] > 'f'))
						{
							valid = false;
						}
					}

					if (valid)
					{
						// These values are divided by 255 at once, unlike the bare-hex forms in
						// the named-color branch, which are divided after the switch.
						RedValue = (double)int.Parse("" + hex[0] + hex[0],
							System.Globalization.NumberStyles.HexNumber) / 255.0;
						GreenValue = (double)int.Parse("" + hex[1] + hex[1],
							System.Globalization.NumberStyles.HexNumber) / 255.0;
						BlueValue = (double)int.Parse("" + hex[2] + hex[2],
							System.Globalization.NumberStyles.HexNumber) / 255.0;
					}
					else
					{
						// An invalid short form logs a warning at the loader's location and falls
						// back to transparent; the components keep whatever values they held
						// before.
						context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
							XmlErrorLocation.Create(context, value)));
						this.InitDefaults();
					}
				}
				else
				{
					// Every length other than 3 or 6 warns here, yet parsing goes on: eight digits
					// such as #ff000080 warn and then use only the first six, and fewer than six
					// also fail the check below and warn a second time.
					if (hex.Length != 6)
					{
						context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
							XmlErrorLocation.Create(context, value)));
					}
					// Only the first six characters are examined; valid starts false when there
					// are fewer, so the loop never indexes past the end of the string.
					bool valid = hex.Length >= 6;
					for (int i = 0; valid && i < 6; i++)
					{
						if ((hex[i] < '0' || hex[i] > '9') &&
							(hex[i] < 'A' || hex[i] > 'F') &&
							(hex[i] < 'a' || hex[i] > 'f'))
						{
							valid = false;
						}
					}
					if (valid)
					{
						// Digit pairs give red, green and blue; #4080c0 yields 64/255 ≈ 0.251,
						// 128/255 ≈ 0.502 and 192/255 ≈ 0.753.
						RedValue = (double)int.Parse("" + hex[0] + hex[1],
							System.Globalization.NumberStyles.HexNumber) / 255.0;
						GreenValue = (double)int.Parse("" + hex[2] + hex[3],
							System.Globalization.NumberStyles.HexNumber) / 255.0;
						BlueValue = (double)int.Parse("" + hex[4] + hex[5],
							System.Globalization.NumberStyles.HexNumber) / 255.0;
					}
					else
					{
						context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
							XmlErrorLocation.Create(context, value)));
						this.InitDefaults();
					}
				}
			} // #
			else if (value.StartsWith("rgb("))
			{
				// skip becomes true when any component lies in (1, 255], which puts the whole
				// triple on the 0-255 scale.
				bool skip = false;
				string values = value.Remove(0, 4);
				// The last character, the closing parenthesis, is dropped and a comma appended, so
				// each of the three components ends in a comma that IndexOf can find.
				values = values.Remove(values.Length - 1, 1) + ',';
				double[] arr = new double[3];
				// Only three components are read; anything after the third comma is ignored.
				for (int i = 0; i < 3; i++)
				{
					int th = values.IndexOf(",");
					string num = values.Substring(0, th);
					// double.Parse uses the current culture, so the '.' from the XML text is first
					// rewritten to that culture's decimal separator; where ',' is the separator,
					// 0.5 becomes 0,5 before parsing.
					NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
					num = num.Replace(".", nfi.NumberDecimalSeparator);

					// A percentage is divided by 100, so 50% becomes 0.5, and then goes through
					// the same scaling rules as a plain number.
					if (num.IndexOf('%') != -1)
					{
						arr[i] = (double)double.Parse(num.Remove(num.IndexOf('%'), 1)) / 100;
					}
					else
					{
						// A plain number outside 0-1 is left for the scaling passes below to
						// interpret.
						arr[i] = double.Parse(num);
					}

					// The parsed component and its comma are dropped, and trimming makes the next
					// component start without leading spaces.
					values = values.Remove(0, th + 1);
					values = values.Trim();
				}

				// The first pass only decides the scale, so that the second pass treats a
				// component of exactly 1 consistently with the others.
				for (int i = 0; i < 3; i++)
				{
					if (arr[i] > 1 && arr[i] <= 255)
					{
						skip = true;
					}
				}
				// Values in (1, 255] are divided by 255; exactly 1 is divided only when another
				// component forced the 0-255 scale, so rgb(1,200,0) gives 1/255, 200/255, 0 while
				// rgb(1,0.5,0) stays 1, 0.5, 0, and rgb(100%,128,0) gives red 1/255. Values above
				// 255 clamp to 1 and negatives to 0.
				for (int i = 0; i < 3; i++)
				{
					if (arr[i] > 1 && arr[i] <= 255)
					{
						arr[i] /= 255;
						continue;
					}
					if (arr[i] == 1)
					{
						if (skip)
						{
							arr[i] /= 255;
							continue;
						}
					}
					if (arr[i] > 1)
					{
						arr[i] = 1;
					}
					if (arr[i] < 0)
					{
						arr[i] = 0;
					}
				}

				// The components are already fractions here; the final clamp below leaves them
				// unchanged.
				RedValue = arr[0];
				GreenValue = arr[1];
				BlueValue = arr[2];
			}
			else if (value.StartsWith("rgb-icc("))
			{
				// Strips the 8-character 'rgb-icc(' and the last character, then splits on commas
				// without trimming; double.Parse tolerates the spaces left around the numbers.
				string values = value.Remove(0, 8);
				values = values.Remove(values.Length - 1, 1);
				string[] pars = values.Split(',');
				
				// Fewer than three arguments cannot supply a color, so a warning is logged and the
				// color becomes opaque black.
				if (3 > pars.Length)
				{
					context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
						XmlErrorLocation.Create(context, value)));
					RedValue = GreenValue = BlueValue = 0;
				}
				else if (5 > pars.Length)
				{
					// Three or four arguments: the RGB fallback is present but the profile part is
					// incomplete, so a warning is logged, the fallback color is still parsed, and
					// no ICC data is recorded.
					bool skip = false;
					context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
						XmlErrorLocation.Create(context, value)));
					NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
					pars[0] = pars[0].Replace(".", nfi.NumberDecimalSeparator);
					pars[1] = pars[1].Replace(".", nfi.NumberDecimalSeparator);
					pars[2] = pars[2].Replace(".", nfi.NumberDecimalSeparator);

					// Each fallback component is read like an rgb() component: a percentage is
					// divided by 100 and a plain number is kept as written.
					if (pars[0].IndexOf('%') != -1)
					{
						RedValue = (double)double.Parse(pars[0].Remove(pars[0].IndexOf('%'), 1)) / 100;
					}
					else
					{
						RedValue = double.Parse(pars[0]);
					}

					if (pars[1].IndexOf('%') != -1)
					{
						GreenValue = (double)double.Parse(pars[1].Remove(pars[1].IndexOf('%'), 1)) / 100;
					}
					else
					{
						GreenValue = double.Parse(pars[1]);
					}

					if (pars[2].IndexOf('%') != -1)
					{
						BlueValue = (double)double.Parse(pars[2].Remove(pars[2].IndexOf('%'), 1)) / 100;
					}
					else
					{
						BlueValue = double.Parse(pars[2]);
					}
					// Same scale rule as in rgb(): one component in (1, 255] puts all three on the
					// 0-255 scale.
					if ((1 < RedValue && RedValue <= 255) || (1 < GreenValue && GreenValue <= 255) || 
						(1 < BlueValue && BlueValue <= 255))
					{
						skip = true;
					}

					// Each component is scaled and then clamped; red 300 is not in (1, 255], so it
					// stays 300 and clamps to 1, while red -5 clamps to 0.
					if (1 < RedValue && RedValue <= 255)
					{
						RedValue /= 255;
					}
					else if (RedValue == 1)
					{
						if (skip)
						{
							RedValue /= 255;
						}
					}
					if (RedValue < 0)
					{
						RedValue = 0;
					}
					if (RedValue > 1)
					{
						RedValue = 1;
					}

					if (1 < GreenValue && GreenValue <= 255)
					{
						GreenValue /= 255;
					}
					else if (GreenValue == 1)
					{
						if (skip)
						{
							GreenValue /= 255;
						}
					}
					if (GreenValue < 0)
					{
						GreenValue = 0;
					}
					if (GreenValue > 1)
					{
						GreenValue = 1;
					}

					if (1 < BlueValue && BlueValue <= 255)
					{
						BlueValue /= 255;
					}
					else if (BlueValue == 1)
					{
						if (skip)
						{
							BlueValue /= 255;
						}
					}
					if (BlueValue < 0)
					{
						BlueValue = 0;
					}
					if (BlueValue > 1)
					{
						BlueValue = 1;
					}
				}
				else
				{
					// Five or more arguments: the fallback RGB is read exactly as in the
					// three-or-four case, but without a warning, and then the profile name and
					// extra components are recorded.
					bool skip = false;

					NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
					pars[0] = pars[0].Replace(".", nfi.NumberDecimalSeparator);
					pars[1] = pars[1].Replace(".", nfi.NumberDecimalSeparator);
					pars[2] = pars[2].Replace(".", nfi.NumberDecimalSeparator);

					if (pars[0].IndexOf('%') != -1)
					{
						RedValue = (double)double.Parse(pars[0].Remove(pars[0].IndexOf('%'), 1)) / 100;
					}
					else
					{
						RedValue = double.Parse(pars[0]);
					}

					if (pars[1].IndexOf('%') != -1)
					{
						GreenValue = (double)double.Parse(pars[1].Remove(pars[1].IndexOf('%'), 1)) / 100;
					}
					else
					{
						GreenValue = double.Parse(pars[1]);
					}

					if (pars[2].IndexOf('%') != -1)
					{
						BlueValue = (double)double.Parse(pars[2].Remove(pars[2].IndexOf('%'), 1)) / 100;
					}
					else
					{
						BlueValue = double.Parse(pars[2]);
					}

					if ((1 < RedValue && RedValue <= 255) || (1 < GreenValue && GreenValue <= 255) ||
						(1 < BlueValue && BlueValue <= 255))
					{
						skip = true;
					}

					if (1 < RedValue && RedValue <= 255)
					{
						RedValue /= 255;
					}
					else if (RedValue == 1)
					{
						if (skip)
						{
							RedValue /= 255;
						}
					}
					if (RedValue < 0)
					{
						RedValue = 0;
					}
					if (RedValue > 1)
					{
						RedValue = 1;
					}

					if (1 < GreenValue && GreenValue <= 255)
					{
						GreenValue /= 255;
					}
					else if (GreenValue == 1)
					{
						if (skip)
						{
							GreenValue /= 255;
						}
					}
					if (GreenValue < 0)
					{
						GreenValue = 0;
					}
					if (GreenValue > 1)
					{
						GreenValue = 1;
					}

					if (1 < BlueValue && BlueValue <= 255)
					{
						BlueValue /= 255;
					}
					else if (BlueValue == 1)
					{
						if (skip)
						{
							BlueValue /= 255;
						}
					}
					if (BlueValue < 0)
					{
						BlueValue = 0;
					}
					if (BlueValue > 1)
					{
						BlueValue = 1;
					}

					// Extras start at the fifth argument, so rgb-icc(0,0,0,p,30,0.4) gives
					// ExtraCount 2 and profile name p.
					IccFlag = true;
					ExtraCount = pars.Length - 4;
					ProfileNameValue = pars[3];
					for (int i = 0; i < pars.Length - 4; i++)
					{
						pars[4 + i] = pars[4 + i].Replace(".", nfi.NumberDecimalSeparator);
						double val = 0;
						// A percentage such as 30% is divided to 0.3 here and then passes the
						// range checks below unchanged.
						if (pars[4 + i].IndexOf('%') != -1)
						{
							val = (double)double.Parse(pars[4 + i].Remove(pars[4 + i].IndexOf('%'), 1)) / 100;
						}
						else
						{
							val = double.Parse(pars[4 + i]);
						}
						// Extra components use a 0-100 scale rather than 0-255: 30 becomes 0.3,
						// 0.4 and exactly 1 are kept, 150 clamps to 1 and -2 clamps to 0.
						if (1 < val && val <= 100)
						{
							val /= 100;
						}
						else
						{
							if (val < 0)
							{
								val = 0;
							}
							if (val > 1)
							{
								val = 1;
							}
						}
						// Values are appended in argument order, which is also the order ToString
						// writes them in.
						ExtraValues.Add(val);
					}
				}
			}
			else
			{
				// Named colors and the bare hex forms are matched in lower case, so RED and Red
				// both match red; the 0-255 triples set by the cases are divided by 255 after the
				// switch.
				value = value.ToLower();
				switch (value)
				{
                    // Named colors as 0-255 triples; coral, for instance, stores 255, 127 and 80,
                    // which end up as 1, about 0.498 and about 0.314.
                    case "aliceblue":
                        RedValue = 240; GreenValue = 248; BlueValue = 255;
                        break;
                    case "antiquewhite":
                        RedValue = 250; GreenValue = 235; BlueValue = 215;
                        break;
                    case "aqua":
                        RedValue = 0; GreenValue = 255; BlueValue = 255;
                        break;
                    case "aquamarine":
                        RedValue = 127; GreenValue = 255; BlueValue = 212;
                        break;
                    case "azure":
                        RedValue = 240; GreenValue = 255; BlueValue = 255;
                        break;
                    case "beige":
                        RedValue = 245; GreenValue = 245; BlueValue = 220;
                        break;
                    case "bisque":
                        RedValue = 255; GreenValue = 228; BlueValue = 196;
                        break;
                    case "black":
                        RedValue = 0; GreenValue = 0; BlueValue = 0;
                        break;
                    case "blanchedalmond":
                        RedValue = 255; GreenValue = 235; BlueValue = 205;
                        break;
                    case "blue":
                        RedValue = 0; GreenValue = 0; BlueValue = 255;
                        break;
                    case "blueviolet":
                        RedValue = 138; GreenValue = 43; BlueValue = 226;
                        break;
                    case "brown":
                        RedValue = 165; GreenValue = 42; BlueValue = 42;
                        break;
                    case "burlywood":
                        RedValue = 222; GreenValue = 184; BlueValue = 135;
                        break;
                    case "cadetblue":
                        RedValue = 95; GreenValue = 158; BlueValue = 160;
                        break;
                    case "chartreuse":
                        RedValue = 127; GreenValue = 255; BlueValue = 0;
                        break;
                    case "chocolate":
                        RedValue = 210; GreenValue = 105; BlueValue = 30;
                        break;
                    case "coral":
                        RedValue = 255; GreenValue = 127; BlueValue = 80;
                        break;
                    case "cornflowerblue":
                        RedValue = 100; GreenValue = 149; BlueValue = 237;
                        break;
                    case "cornsilk":
                        RedValue = 255; GreenValue = 248; BlueValue = 220;
                        break;
                    case "crimson":
                        RedValue = 220; GreenValue = 20; BlueValue = 60;
                        break;
                    case "cyan":
                        RedValue = 0; GreenValue = 255; BlueValue = 255;
                        break;
                    case "darkblue":
                        RedValue = 0; GreenValue = 0; BlueValue = 139;
                        break;
                    case "darkcyan":
                        RedValue = 0; GreenValue = 139; BlueValue = 139;
                        break;
                    case "darkgoldenrod":
                        RedValue = 184; GreenValue = 134; BlueValue = 11;
                        break;
                    case "darkgray":
                        RedValue = 169; GreenValue = 169; BlueValue = 169;
                        break;
                    case "darkgreen":
                        RedValue = 0; GreenValue = 100; BlueValue = 0;
                        break;
                    case "darkkhaki":
                        RedValue = 189; GreenValue = 183; BlueValue = 107;
                        break;
                    case "darkmagenta":
                        RedValue = 139; GreenValue = 0; BlueValue = 139;
                        break;
                    case "darkolivegreen":
                        RedValue = 85; GreenValue = 107; BlueValue = 47;
                        break;
                    case "darkorange":
                        RedValue = 255; GreenValue = 140; BlueValue = 0;
                        break;
                    case "darkorchid":
                        RedValue = 153; GreenValue = 50; BlueValue = 204;
                        break;
                    case "darkred":
                        RedValue = 139; GreenValue = 0; BlueValue = 0;
                        break;
                    case "darksalmon":
                        RedValue = 233; GreenValue = 150; BlueValue = 122;
                        break;
                    case "darkseagreen":
                        RedValue = 143; GreenValue = 188; BlueValue = 143;
                        break;
                    case "darkslateblue":
                        RedValue = 72; GreenValue = 61; BlueValue = 139;
                        break;
                    case "darkslategray":
                        RedValue = 47; GreenValue = 79; BlueValue = 79;
                        break;
                    case "darkturquoise":
                        RedValue = 0; GreenValue = 206; BlueValue = 209;
                        break;
                    case "darkviolet":
                        RedValue = 148; GreenValue = 0; BlueValue = 211;
                        break;
                    case "deeppink":
                        RedValue = 255; GreenValue = 20; BlueValue = 147;
                        break;
                    case "deepskyblue":
                        RedValue = 0; GreenValue = 191; BlueValue = 255;
                        break;
                    case "dimgray":
                        RedValue = 105; GreenValue = 105; BlueValue = 105;
                        break;
                    case "dodgerblue":
                        RedValue = 30; GreenValue = 144; BlueValue = 255;
                        break;
                    case "firebrick":
                        RedValue = 178; GreenValue = 34; BlueValue = 34;
                        break;
                    case "floralwhite":
                        RedValue = 255; GreenValue = 250; BlueValue = 240;
                        break;
                    case "forestgreen":
                        RedValue = 34; GreenValue = 139; BlueValue = 34;
                        break;
                    case "fuchsia":
                        RedValue = 255; GreenValue = 0; BlueValue = 255;
                        break;
                    case "gainsboro":
                        RedValue = 220; GreenValue = 220; BlueValue = 220;
                        break;
                    case "ghostwhite":
                        RedValue = 248; GreenValue = 248; BlueValue = 255;
                        break;
                    case "gold":
                        RedValue = 255; GreenValue = 215; BlueValue = 0;
                        break;
                    case "goldenrod":
                        RedValue = 218; GreenValue = 165; BlueValue = 32;
                        break;
                    case "gray":
                        RedValue = 128; GreenValue = 128; BlueValue = 128;
                        break;
                    case "green":
                        RedValue = 0; GreenValue = 128; BlueValue = 0;
                        break;
                    case "greenyellow":
                        RedValue = 173; GreenValue = 255; BlueValue = 47;
                        break;
                    case "honeydew":
                        RedValue = 240; GreenValue = 255; BlueValue = 240;
                        break;
                    case "hotpink":
                        RedValue = 255; GreenValue = 105; BlueValue = 180;
                        break;
                    case "indianred":
                        RedValue = 205; GreenValue = 92; BlueValue = 92;
                        break;
                    case "indigo":
                        RedValue = 75; GreenValue = 0; BlueValue = 130;
                        break;
                    case "ivory":
                        RedValue = 255; GreenValue = 255; BlueValue = 240;
                        break;
                    case "khaki":
                        RedValue = 240; GreenValue = 230; BlueValue = 140;
                        break;
                    case "lavender":
                        RedValue = 230; GreenValue = 230; BlueValue = 250;
                        break;
                    case "lavenderblush":
                        RedValue = 255; GreenValue = 240; BlueValue = 245;
                        break;
                    case "lawngreen":
                        RedValue = 124; GreenValue = 252; BlueValue = 0;
                        break;
                    case "lemonchiffon":
                        RedValue = 255; GreenValue = 250; BlueValue = 205;
                        break;
                    case "lightblue":
                        RedValue = 173; GreenValue = 216; BlueValue = 230;
                        break;
                    case "lightcoral":
                        RedValue = 240; GreenValue = 128; BlueValue = 128;
                        break;
                    case "lightcyan":
                        RedValue = 224; GreenValue = 255; BlueValue = 255;
                        break;
                    case "lightgoldenrodyellow":
                        RedValue = 250; GreenValue = 250; BlueValue = 210;
                        break;
                    case "lightgreen":
                        RedValue = 144; GreenValue = 238; BlueValue = 144;
                        break;
                    case "lightgrey":
                        RedValue = 211; GreenValue = 211; BlueValue = 211;
                        break;
                    case "lightpink":
                        RedValue = 255; GreenValue = 182; BlueValue = 193;
                        break;
                    case "lightsalmon":
                        RedValue = 255; GreenValue = 160; BlueValue = 122;
                        break;
                    case "lightseagreen":
                        RedValue = 32; GreenValue = 178; BlueValue = 170;
                        break;
                    case "lightskyblue":
                        RedValue = 135; GreenValue = 206; BlueValue = 250;
                        break;
                    case "lightslategray":
                        RedValue = 119; GreenValue = 136; BlueValue = 153;
                        break;
                    case "lightsteelblue":
                        RedValue = 176; GreenValue = 196; BlueValue = 222;
                        break;
                    case "lightyellow":
                        RedValue = 255; GreenValue = 255; BlueValue = 224;
                        break;
                    case "lime":
                        RedValue = 0; GreenValue = 255; BlueValue = 0;
                        break;
                    case "limegreen":
                        RedValue = 50; GreenValue = 205; BlueValue = 50;
                        break;
                    case "linen":
                        RedValue = 250; GreenValue = 240; BlueValue = 230;
                        break;
                    case "magenta":
                        RedValue = 255; GreenValue = 0; BlueValue = 255;
                        break;
                    case "maroon":
                        RedValue = 128; GreenValue = 0; BlueValue = 0;
                        break;
                    case "mediumaquamarine":
                        RedValue = 102; GreenValue = 205; BlueValue = 170;
                        break;
                    case "mediumblue":
                        RedValue = 0; GreenValue = 0; BlueValue = 205;
                        break;
                    case "mediumorchid":
                        RedValue = 186; GreenValue = 85; BlueValue = 211;
                        break;
                    case "mediumpurple":
                        RedValue = 147; GreenValue = 112; BlueValue = 219;
                        break;
                    case "mediumseagreen":
                        RedValue = 60; GreenValue = 179; BlueValue = 113;
                        break;
                    case "mediumslateblue":
                        RedValue = 123; GreenValue = 104; BlueValue = 238;
                        break;
                    case "mediumspringgreen":
                        RedValue = 0; GreenValue = 250; BlueValue = 154;
                        break;
                    case "mediumturquoise":
                        RedValue = 72; GreenValue = 209; BlueValue = 204;
                        break;
                    case "mediumvioletred":
                        RedValue = 199; GreenValue = 21; BlueValue = 133;
                        break;
                    case "midnightblue":
                        RedValue = 25; GreenValue = 25; BlueValue = 112;
                        break;
                    case "mintcream":
                        RedValue = 245; GreenValue = 255; BlueValue = 250;
                        break;
                    case "mistyrose":
                        RedValue = 255; GreenValue = 228; BlueValue = 225;
                        break;
                    case "moccasin":
                        RedValue = 255; GreenValue = 228; BlueValue = 181;
                        break;
                    case "navajowhite":
                        RedValue = 255; GreenValue = 222; BlueValue = 173;
                        break;
                    case "navy":
                        RedValue = 0; GreenValue = 0; BlueValue = 128;
                        break;
                    case "oldlace":
                        RedValue = 253; GreenValue = 245; BlueValue = 230;
                        break;
                    case "olive":
                        RedValue = 128; GreenValue = 128; BlueValue = 0;
                        break;
                    case "olivedrab":
                        RedValue = 107; GreenValue = 142; BlueValue = 35;
                        break;
                    case "orange":
                        RedValue = 255; GreenValue = 165; BlueValue = 0;
                        break;
                    case "orangered":
                        RedValue = 255; GreenValue = 69; BlueValue = 0;
                        break;
                    case "orchid":
                        RedValue = 218; GreenValue = 112; BlueValue = 214;
                        break;
                    case "palegoldenrod":
                        RedValue = 238; GreenValue = 232; BlueValue = 170;
                        break;
                    case "palegreen":
                        RedValue = 152; GreenValue = 251; BlueValue = 152;
                        break;
                    case "paleturquoise":
                        RedValue = 175; GreenValue = 238; BlueValue = 238;
                        break;
                    case "palevioletred":
                        RedValue = 219; GreenValue = 112; BlueValue = 147;
                        break;
                    case "papayawhip":
                        RedValue = 255; GreenValue = 239; BlueValue = 213;
                        break;
                    case "peachpuff":
                        RedValue = 255; GreenValue = 218; BlueValue = 185;
                        break;
                    case "peru":
                        RedValue = 205; GreenValue = 133; BlueValue = 63;
                        break;
                    case "pink":
                        RedValue = 255; GreenValue = 192; BlueValue = 203;
                        break;
                    case "plum":
                        RedValue = 221; GreenValue = 160; BlueValue = 221;
                        break;
                    case "powderblue":
                        RedValue = 176; GreenValue = 224; BlueValue = 230;
                        break;
                    case "purple":
                        RedValue = 128; GreenValue = 0; BlueValue = 128;
                        break;
                    case "red":
                        RedValue = 255; GreenValue = 0; BlueValue = 0;
                        break;
                    case "rosybrown":
                        RedValue = 188; GreenValue = 143; BlueValue = 143;
                        break;
                    case "royalblue":
                        RedValue = 65; GreenValue = 105; BlueValue = 225;
                        break;
                    case "saddlebrown":
                        RedValue = 139; GreenValue = 69; BlueValue = 19;
                        break;
                    case "salmon":
                        RedValue = 250; GreenValue = 128; BlueValue = 114;
                        break;
                    case "sandybrown":
                        RedValue = 244; GreenValue = 164; BlueValue = 96;
                        break;
                    case "seagreen":
                        RedValue = 46; GreenValue = 139; BlueValue = 87;
                        break;
                    case "seashell":
                        RedValue = 255; GreenValue = 245; BlueValue = 238;
                        break;
                    case "sienna":
                        RedValue = 160; GreenValue = 82; BlueValue = 45;
                        break;
                    case "silver":
                        RedValue = 192; GreenValue = 192; BlueValue = 192;
                        break;
                    case "skyblue":
                        RedValue = 135; GreenValue = 206; BlueValue = 235;
                        break;
                    case "slateblue":
                        RedValue = 106; GreenValue = 90; BlueValue = 205;
                        break;
                    case "slategray":
                        RedValue = 112; GreenValue = 128; BlueValue = 144;
                        break;
                    case "snow":
                        RedValue = 255; GreenValue = 250; BlueValue = 250;
                        break;
                    case "springgreen":
                        RedValue = 0; GreenValue = 255; BlueValue = 127;
                        break;
                    case "steelblue":
                        RedValue = 70; GreenValue = 130; BlueValue = 180;
                        break;
                    case "tan":
                        RedValue = 210; GreenValue = 180; BlueValue = 140;
                        break;
                    case "teal":
                        RedValue = 0; GreenValue = 128; BlueValue = 128;
                        break;
                    case "thistle":
                        RedValue = 216; GreenValue = 191; BlueValue = 216;
                        break;
                    case "tomato":
                        RedValue = 255; GreenValue = 99; BlueValue = 71;
                        break;
                    case "turquoise":
                        RedValue = 64; GreenValue = 224; BlueValue = 208;
                        break;
                    case "violet":
                        RedValue = 238; GreenValue = 130; BlueValue = 238;
                        break;
                    case "wheat":
                        RedValue = 245; GreenValue = 222; BlueValue = 179;
                        break;
                    case "white":
                        RedValue = 255; GreenValue = 255; BlueValue = 255;
                        break;
                    case "whitesmoke":
                        RedValue = 245; GreenValue = 245; BlueValue = 245;
                        break;
                    case "yellow":
                        RedValue = 255; GreenValue = 255; BlueValue = 0;
                        break;
                    case "yellowgreen":
                        RedValue = 154; GreenValue = 205; BlueValue = 50;
                        break;

                    // Alternative gray/grey spellings that repeat the triples of names listed
                    // above.
                    case "darkgrey":
                        RedValue = 169; GreenValue = 169; BlueValue = 169;
                        break;
                    case "darkslategrey":
                        RedValue = 47; GreenValue = 79; BlueValue = 79;
                        break;
                    case "dimgrey":
                        RedValue = 105; GreenValue = 105; BlueValue = 105;
                        break;
                    case "grey":
                        RedValue = 128; GreenValue = 128; BlueValue = 128;
                        break;
                    case "lightgray":
                        RedValue = 211; GreenValue = 211; BlueValue = 211;
                        break;
                    case "lightslategrey":
                        RedValue = 119; GreenValue = 136; BlueValue = 153;
                        break;
                    case "slategrey":
                        RedValue = 112; GreenValue = 128; BlueValue = 144;
                        break;

					// Text that is no known name is tried, in this order, as bare hex of 3 or 6
					// digits, as system-color(...), and as a space-separated list.
					default:
						// Three hex digits without '#', doubled as in the '#' form but kept on the
						// 0-255 scale; a three-letter word made of a-f, such as fed, therefore
						// parses as ff, ee, dd.
						if (value.Length == 3)
						{
							bool valid = true;
							foreach (char schar in value)
							{
								if ((schar < '0' || schar > '9') &&
									(schar < 'A' || schar > 'F') &&
									(schar < 'a' || schar > 'f'))
								{
									valid = false;
								}
							}

							if (valid)
							{
								RedValue = int.Parse("" + value[0] + value[0],
									System.Globalization.NumberStyles.HexNumber);
								GreenValue = int.Parse("" + value[1] + value[1],
									System.Globalization.NumberStyles.HexNumber);
								BlueValue = int.Parse("" + value[2] + value[2],
									System.Globalization.NumberStyles.HexNumber);
								// This break leaves the outer switch, so the shared division by
								// 255 after it still runs.
								break;
							}
							else
							{
								context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
									XmlErrorLocation.Create(context, value)));
                                this.InitDefaults();
							}
						}
						else if (value.Length == 6)
						{
							// Six hex digits without '#' are read as pairs; 4080c0 gives 64, 128
							// and 192 before the division by 255.
							bool valid = true;
							for (int i = 0; i < 6; i++)
							{
								if ((value[i] < '0' || value[i] > '9') && 
									(value[i] < 'A' || value[i] > 'F') && 
									(value[i] < 'a' || value[i] > 'f'))
								{
									valid = false;
								}
							}

							if (valid)
							{
								RedValue = int.Parse("" + value[0] + value[1],
									System.Globalization.NumberStyles.HexNumber);
								GreenValue = int.Parse("" + value[2] + value[3],
									System.Globalization.NumberStyles.HexNumber);
								BlueValue = int.Parse("" + value[4] + value[5],
									System.Globalization.NumberStyles.HexNumber);
							}
							else
							{
								context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
									XmlErrorLocation.Create(context, value)));
								this.InitDefaults();
							}
						}
						else if (value.Length > 12 && value.Substring(0, 13).Equals("system-color("))
						{
							// The length test above guards Substring(0, 13); the 13-character
							// prefix and the final character are removed here, leaving only the
							// system color name.
							value = value.Remove(0, 13);
							value = value.Remove(value.Length - 1, 1);
							// A default Color has all components 0, so an unknown name leaves the
							// components black while InitDefaults makes the color transparent.
							Color systemColor = new Color();

							switch (value)
							{
								// System color names map onto System.Drawing.SystemColors, read at
								// parse time; several names share one entry, for example
								// buttonface and threedface both use Control.
								case "activeborder":
									systemColor = SystemColors.ActiveBorder;
									break;
								case "activecaption":
									systemColor = SystemColors.ActiveCaption;
									break;
								case "appworkspace":
									systemColor = SystemColors.AppWorkspace;
									break;
								case "background":
									systemColor = SystemColors.Desktop;
									break;
								case "buttonface":
									systemColor = SystemColors.Control;
									break;
								case "buttonhighlight":
									systemColor = SystemColors.ControlLightLight;
									break;
								case "buttonshadow":
									systemColor = SystemColors.ControlDark;
									break;
								case "buttontext":
									systemColor = SystemColors.ControlText;
									break;
								case "captiontext":
									systemColor = SystemColors.ActiveCaptionText;
									break;
								case "graytext":
									systemColor = SystemColors.GrayText;
									break;
								case "highlight":
									systemColor = SystemColors.Highlight;
									break;
								case "highlighttext":
									systemColor = SystemColors.HighlightText;
									break;
								case "inactiveborder":
									systemColor = SystemColors.InactiveBorder;
									break;
								case "inactivecaption":
									systemColor = SystemColors.InactiveCaption;
									break;
								case "inactivecaptiontext":
									systemColor = SystemColors.InactiveCaptionText;
									break;
								case "infobackground":
									systemColor = SystemColors.Info;
									break;
								case "infotext":
									systemColor = SystemColors.InfoText;
									break;
								case "menu":
									systemColor = SystemColors.Menu;
									break;
								case "menutext":
									systemColor = SystemColors.MenuText;
									break;
								case "scrollbar":
									systemColor = SystemColors.ScrollBar;
									break;
								case "threeddarkshadow":
									systemColor = SystemColors.ControlDarkDark;
									break;
								case "threedface":
									systemColor = SystemColors.Control;
									break;
								case "threedhighlight":
									systemColor = SystemColors.ControlLightLight;
									break;
								case "threedlightshadow":
									systemColor = SystemColors.ControlLight;
									break;
								case "threedshadow":
									systemColor = SystemColors.ControlDark;
									break;
								case "window":
									systemColor = SystemColors.Window;
									break;
								case "windowframe":
									systemColor = SystemColors.WindowFrame;
									break;
								case "windowtext":
									systemColor = SystemColors.WindowText;
									break;
								default:
									context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
										XmlErrorLocation.Create(context, value)));
                                    this.InitDefaults();
									break;
							}

							// Color exposes 0-255 bytes, which the shared division below turns
							// into fractions.
							RedValue = systemColor.R;
							GreenValue = systemColor.G;
							BlueValue = systemColor.B;

						}
						else if (value.IndexOf(' ') != -1)
						{
							// For a space-separated value only the first word is kept and parsed
							// again from the start, so 'red solid' is parsed as 'red'.
							int ind = value.IndexOfAny(new char[] { ' ' });
							value = value.Substring(0, ind);
							this.Parse(value);
							// The recursive call has already scaled and clamped the components, so
							// returning here keeps them from being divided by 255 a second time.
							return;
						}
						else
						{
							// Anything else is invalid: a warning is logged and the color falls
							// back to transparent; the leftover components are still divided and
							// clamped below.
							context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid color attribute value", "Dalronia.Xml",
								XmlErrorLocation.Create(context, value)));
							this.InitDefaults();
						}
						break;
				}
				// Valid paths reach here with 0-255 values, so all three are divided together;
				// after an invalid value this divides whatever components were already held.
				RedValue /= 255;
				GreenValue /= 255;
				BlueValue /= 255;
			}

			// The final clamp keeps each component in [0,1] whichever branch ran, including the
			// rgb-icc branches.
			if (RedValue < 0) RedValue = 0;
			if (RedValue > 1) RedValue = 1;
			if (GreenValue < 0) GreenValue = 0;
			if (GreenValue > 1) GreenValue = 1;
			if (BlueValue < 0) BlueValue = 0;
			if (BlueValue > 1) BlueValue = 1;
		}

        /// <summary>
        /// Fallback state for missing or invalid values: the color turns transparent, the
        /// extra-component list is replaced by an empty one, Index becomes -1 and Label empty;
        /// components, IccFlag, ExtraCount and the profile name are left untouched.
        /// </summary>
        protected override void InitDefaults()
        {
            TransparentFlag = true;

            this.ExtraValues = new ArrayList();
            this.Index = -1;
            this.Label = "";
        }

		#endregion Protected Methods

		#region Public Properties

		/// <summary>
		/// Red as a fraction after Parse, or exactly as passed to the component constructor.
		/// </summary>
		public double Red
		{
			get
			{
				return RedValue;
			}
		}

		public double Green
		{
			get
			{
				return GreenValue;
			}
		}

		public double Blue
		{
			get
			{
				return BlueValue;
			}
		}

		/// <summary>
		/// ToColor and ToString test this before using the components, so a transparent color
		/// ignores them.
		/// </summary>
		public bool IsTransparent
		{
			get
			{
				return TransparentFlag;
			}
		}

		/// <summary>
		/// True only after an rgb-icc value with at least five arguments.
		/// </summary>
		public bool HasIcc
		{
			get
			{
				return IccFlag;
			}
		}

		/// <summary>
		/// Count of extras parsed from rgb-icc; it stays 0 on a new object unless that branch runs.
		/// </summary>
		public int ExtraComponentCount
		{
			get
			{
				return ExtraCount;
			}
		}

		/// <summary>
		/// Returns the field's own list, so a caller that modifies it changes this attribute's
		/// extras.
		/// </summary>
		public ArrayList ExtraComponents
		{
			get
			{
				return ExtraValues;
			}
		}

		/// <summary>
		/// Null unless an rgb-icc value with at least five arguments was parsed; ToString switches
		/// its format on it.
		/// </summary>
		public string ProfileName
		{
			get
			{
				return ProfileNameValue;
			}
		}

		#endregion

		/// <summary>
		/// Plain colors print as rgb(r g b), separated by spaces and written in the current
		/// culture's fixed-point 'f' format; transparency takes precedence over the components in
		/// both forms.
		/// </summary>
		public override string ToString()
		{
			if (ProfileName == null)
			{
				if (TransparentFlag)
				{
					return "transparent";
				}
				else
				{
					return "rgb(" + RedValue.ToString("f") + " " + GreenValue.ToString("f") + " " + BlueValue.ToString("f") + ")";
				}
			}
			else
			{
				// With a profile, the extras are joined with no separator and placed right after
				// the profile name: red 1, green 0, blue 0, profile p and extras 0.3 and 0.4 print
				// as 1.00 0.00 0.00p0.30.4 where the culture uses '.' and two decimals.
				string s = "";
				for (int i = 0; i < ExtraComponentCount; i++)
				{
					s += ExtraValues[i];
				}

				if (TransparentFlag)
				{
					return "transparent";
				}
				else
				{
					return RedValue.ToString("f") + " " + GreenValue.ToString("f") + " " + BlueValue.ToString("f") + ProfileName + s;
				}
			}
		}


		/// <summary>
		/// Each fraction is multiplied by 255 and truncated, so 0.5 gives 127 and 0.999 gives 254;
		/// alpha is always 255, because IsTransparent is not consulted.
		/// </summary>
		public Color ToSystemColor()
		{
			return Color.FromArgb((int)(255 * Red), (int)(255 * Green), (int)(255 * Blue));
		}
	}
}
