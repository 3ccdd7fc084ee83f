namespace Ui.Rendering {
    /// <summary>
    /// Static helpers for interface colours; the private constructor keeps the class from being
    /// instantiated.
    /// </summary>
    public sealed class ColorHelper {

        /// <summary>
        /// Hide ctor
        /// </summary>
        private ColorHelper() {
        }

        /// <summary>
        /// On Windows Vista and above the menu item style is replaced
        /// by the IDE 2005 style.
        /// </summary>
        /// <param name="style">Requested visual style</param>
        /// <returns>Visual style to use</returns>
        public static VisualStyle ResolveVisualStyle(VisualStyle style) {
            // Major version 6 or above swaps only the MenuItem style; every other style is
            // returned unchanged.
            if (System.Environment.OSVersion.Version.Major >=
                6 &&
                style == VisualStyle.MenuItem) {
                style = VisualStyle.IDE2005;
            }
            return style;
        }

        /// <summary>
        /// Convert a color to one with lighter shade.
        /// </summary>
        /// <param name="color"></param>
        /// <returns>Color object</returns>
        public static System.Drawing.Color LightenColor(System.Drawing.Color color) {
            System.Drawing.Color lighter;
            // Two specific system greys get fixed lighter shades instead of the halfway formula.
            if (color.R == 212 &&
                color.G ==
                208 && color.B == 200) {
                lighter = System.Drawing.Color.FromArgb(
                        247, 243, 233);
            }
            else {
                if (color.R == 236 &&
                    color.G == 233 &&
                    color.B == 216) {
                    lighter = System.Drawing.Color.FromArgb(
                            255, 251, 233);
                }
                else {
                    // Moves each channel halfway towards white, rounding down the step; for
                    // example 100 becomes 255 - 155/2 = 178.
                    int red = 255 - (255 - color.R) / 2;
                    int green = 255 - (255 - color.G) / 2;
                    int blue = 255 - (255 - color.B) / 2;
                    lighter =
                            System.Drawing.Color.FromArgb(red,
                            green, blue);
                }
            }
            return lighter;
        }

        /// <summary>
        /// Mix two colors based on the given alpha.
        /// If alpha is 0 then we get color2
        /// If alpha is 255 then we get color1
        /// alpha could btw 0 and 255.
        /// Alpha components of both colors are ignored.
        /// </summary>
        /// <param name="color1">First color</param>
        /// <param name="color2">Second color</param>
        /// <param name="alpha">Share of the first color, 0 to 255</param>
        /// <returns>Opaque mixed color</returns>
        public static System.Drawing.Color BlendColors(
                System.Drawing.Color color1, System.Drawing.Color color2, int alpha) {
            // Alpha of both inputs is forced to 255 so only the RGB channels take part in the mix.
            System.Drawing.Color opaque1 = System.Drawing.Color.FromArgb(255, color1);
            System.Drawing.Color opaque2 = System.Drawing.Color.FromArgb(255, color2);
            float r1 = opaque1.R;
            float g1 = opaque1.G;
            float b1 = opaque1.B;
            float r2 = opaque2.R;
            float g2 = opaque2.G;
            float b2 = opaque2.B;
            // Linear mix: with alpha 64, red 200 over red 0 gives 200*64/255, about 50.2,
            // truncated to 50.
            float r = r1*alpha/255.0F + r2*((255 - alpha)/255.0F);
            float g = g1*alpha/255.0F + g2*((255 - alpha)/255.0F);
            float b = b1*alpha/255.0F + b2*((255 - alpha)/255.0F);
            // The cast truncates rather than rounds, and alpha outside 0 to 255 can push the value
            // out of byte range before the cast.
            byte red = (byte)r;
            byte green = (byte)g;
            byte blue = (byte)b;
            return System.Drawing.Color.FromArgb(255, red, green, blue);
        }

        /// <summary>
        /// Screen color depth in bits
        /// </summary>
        public static int ColorDepth() {            
            // Asked through Windows Forms rather than the screen device context, so it also
            // answers where there is no Win32 GDI (Mono).
            return System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel;
        }


        /// <summary>
        /// Merge two colors together based on weight for each color.
        /// </summary>
        /// <param name="color1">First color</param>
        /// <param name="weight1">Weight of the first color</param>
        /// <param name="color2">Second color</param>
        /// <param name="weight2">Weight of the second color</param>
        /// <returns>Merged color</returns>
        public static System.Drawing.Color MixColors(
                System.Drawing.Color color1, float weight1, System.Drawing.Color color2, float weight2) {
            // The third colour is empty with weight 0, so it adds nothing to the sum.
            return MixColors(color1, weight1, color2, weight2,
              System.Drawing.Color.Empty, (float)0.0);
        }

        /// <summary>
        /// merge three colors based on the weight of each color. 
        /// </summary>
        /// <param name="color1">First color</param>
        /// <param name="weight1">Weight of the first color</param>
        /// <param name="color2">Second color</param>
        /// <param name="weight2">Weight of the second color</param>
        /// <param name="color3">Third color</param>
        /// <param name="weight3">Weight of the third color</param>
        /// <returns>Merged color</returns>
        public static System.Drawing.Color MixColors(
                System.Drawing.Color color1, float weight1, System.Drawing.Color color2, float weight2,
                System.Drawing.Color color3, float weight3) {
            // Weights are not normalised; weights summing above 1 can exceed 255, which the clamps
            // below absorb.
            int red = (int)((color1.R*weight1) + (color2.R*weight2) + (color3.R*weight3));
            int green = (int)((color1.G*weight1) + (color2.G*weight2) + (color3.G*weight3));
            int blue = (int)((color1.B*weight1) + (color2.B*weight2) + (color3.B*weight3));
            // Each channel is clamped to 0 to 255 because FromArgb rejects values outside that
            // range.
            if (red < 0)
                red = 0;

            if (red > 255)
                red = 255;

            if (green < 0)
                green = 0;

            if (green > 255)
                green = 255;

            if (blue < 0)
                blue = 0;

            if (blue > 255)
                blue = 255;

            return System.Drawing.Color.FromArgb(red, green, blue);
        }
    }
}
