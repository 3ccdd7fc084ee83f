/*
 * Holds the styled form's shared resources and instance state. The static constructor loads every
 * button glyph, hover background and caption bitmap in three style variants and fills matching
 * colour tables, all indexed by styleIndex. The instance constructor creates the three caption
 * buttons over those shared images and a private StatusStrip used only for painting the status
 * band. It then enables chrome and tool strip styling through the properties. Style,
 * ApplyChromeStyle and ApplyToolStripStyle call OnStyleChanged only when their value actually
 * changes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Painting;

namespace Skinning.Forms {
	internal partial class StyledForm : ThemedForm {

		#region static components
		/// <summary>
		/// Margin on each side of the caption icon, used by GetIconRect.
		/// </summary>
		private readonly static int borderW = 2;
		/// <summary>
		/// Subtracted from the caption height, and added after the button row as a gap before the
		/// title.
		/// </summary>
		private readonly static int captionOff = 2;
		/// <summary>
		/// Distance from a corner within which HitTestFrame returns diagonal resize codes instead
		/// of plain edge codes.
		/// </summary>
		private readonly static int cornerSize = 8;
		/// <summary>
		/// Hover and pressed backgrounds in full-size and small (S) sets, shared by all three
		/// buttons. Draw uses the small set for buttons 16 pixels tall or less.
		/// </summary>
		private readonly static Image[] buttonHot;
		private readonly static Image[] buttonPress;
		private readonly static Image[] buttonHotS;
		private readonly static Image[] buttonPressS;
		/// <summary>
		/// Glyph sets for each button. Each array holds three entries, one per styleIndex.
		/// </summary>
		private readonly static Image[] closeActiveNon;
		private readonly static Image[] closeActive;
		private readonly static Image[] closeHot;
		private readonly static Image[] closeInactive;
		private readonly static Image[] maxActiveNon;
		private readonly static Image[] maxActive;
		private readonly static Image[] maxHot;
		private readonly static Image[] maxInactive;
		/// <summary>
		/// Restore glyph sets, passed to both the maximize and the minimize button.
		/// </summary>
		private readonly static Image[] restoreActiveNon;
		private readonly static Image[] restoreActive;
		private readonly static Image[] restoreHot;
		private readonly static Image[] restoreInactive;
		private readonly static Image[] minActiveNon;
		private readonly static Image[] minActive;
		private readonly static Image[] minHot;
		private readonly static Image[] minInactive;
		/// <summary>
		/// Caption images. PaintFrame stretches only their first pixel column across the caption
		/// width.
		/// </summary>
		private readonly static Image[] captionActive;
		private readonly static Image[] captionInactive;
		/// <summary>
		/// Colour tables with one entry per styleIndex. PaintFrame reads several of them for the
		/// title text and the layered border fills.
		/// </summary>
		private readonly static Color[] captionFontSD;
		private readonly static Color[] captionFontD;
		private readonly static Color[] captionFontActiveSD;
		private readonly static Color[] captionFontActiveD;
		private readonly static Color[] captionFontInactiveSD;
		private readonly static Color[] captionFontInactiveD;
		private readonly static Color[] captionBaseA;
		private readonly static Color[] captionBaseI;
		private readonly static Color[] captionLightA;
		private readonly static Color[] captionLightI;
		private readonly static Color[] captionDarkA;
		private readonly static Color[] captionLineLight;
		private readonly static Color[] captionLineDark;
		private readonly static Color[] windowLightA;
		private readonly static Color[] windowDarkA;
		private readonly static Blend buttonBaseBlend;
		#endregion

		#region instance members
		/// <summary>
		/// Side length of each square caption button. LayoutButtons sets it on every paint.
		/// </summary>
		private int captionHeight;
		/// <summary>
		/// Index 0, 1 or 2 into every static array. It starts at 0 and is set by OnStyleChanged.
		/// </summary>
		private int styleIndex;
		/// <summary>
		/// Index into buttons of the button held by a mouse press, or -1 when none is held. It
		/// pauses hover updates and routes the release.
		/// </summary>
		private int pressedButton;
		/// <summary>
		/// statusBar is the real child strip, watched through its events. statusStrip is a private
		/// instance used only as the argument for renderer calls when the band is painted.
		/// </summary>
		private StatusStrip statusBar;
		private StatusStrip statusStrip;
		/// <summary>
		/// Whether the last paint saw a bottom status bar. The strip event handlers compare against
		/// it.
		/// </summary>
		private bool hasStatusBars;
		/// <summary>
		/// Fixed order close, maximize, minimize. This is also the layout order from the right
		/// border.
		/// </summary>
		private ChromeButton[] buttons;
		/// <summary>
		/// The window state when the region was last built.
		/// </summary>
		private FormWindowState windowState;

		/// <summary>
		/// Gets or sets if the Form should follow the Style.
		/// </summary>
		[Description("Should the Style be applied to the window chrome.")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ApplyChromeStyle
		{
			get { return applyToChrome; }
			set
			{
				// A real change reruns OnStyleChanged, which does nothing before the handle
				// exists.
				if (applyToChrome != value)
				{
					applyToChrome = value;
					OnStyleChanged();
				}
			}
		}
		private bool applyToChrome;

		/// <summary>
		/// Gets or sets if the Style should be applied to ToolStrips inside the window.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		[Description("Should the Style be used to render ToolStrips.")]
		public bool ApplyToolStripStyle
		{
			get { return applyToToolStrip; }
			set
			{
				if (applyToToolStrip != value)
				{
					applyToToolStrip = value;
					OnStyleChanged();
				}
			}
		}
		private bool applyToToolStrip;

		/// <summary>
		/// Gets or sets the visual style.
		/// </summary>
		[Description("VisualStyle that shoudl be applied to the Form.")]
		[DefaultValue(typeof(VisualStyle), "Office2007Blue")]
		[Category("Appearance")]
		public virtual VisualStyle Style
		{
			get { return activeStyle; }
			set
			{
				if (activeStyle != value)
				{
					activeStyle = value;
					OnStyleChanged();
				}
			}
		}
		/// <summary>
		/// Starts as Office2007Blue, matching the DefaultValue and the constructor.
		/// </summary>
		private VisualStyle activeStyle = VisualStyle.Office2007Blue;

		#endregion

		#region constructors
		/// <summary>
		/// Initializes a new instance of the Form class.
		/// </summary>
		public StyledForm()
		{
			ControlSetup.Initialize();
			activeStyle = VisualStyle.Office2007Blue;
			statusBar = null;
			hasStatusBars = false;
			windowState = FormWindowState.Normal;
			// Never added to Controls. It only supplies size and render arguments when the status
			// band is painted, and Dispose releases it.
			statusStrip = new StatusStrip();

			captionHeight = 24;
			// -1 means no caption button is held.
			pressedButton = -1;
			// LayoutButtons walks this array from the right border, so close ends rightmost, then
			// maximize, then minimize. Maximize and minimize receive the same restore image sets.
			buttons = new ChromeButton[] { 
				 new CloseButton(closeActiveNon, 
                    closeActive, 
                    closeHot, 
                    closeInactive,
				 	buttonHot, 
                    buttonPress, 
                    buttonHotS, 
                    buttonPressS),
                new MaximizeButton(maxActiveNon, 
                    restoreActiveNon, 
                    maxActive, 
                    restoreActive,
                    maxHot,   
                    restoreHot, 
                    maxInactive,
                    restoreInactive,
                    buttonHot, 
                    buttonPress, 
                    buttonHotS, 
                    buttonPressS),
                 new MinimizeButton(minActiveNon,
                    restoreActiveNon,
                    minActive,
                    restoreActive,
                    minHot,
                    restoreHot,
                    minInactive,
                    restoreInactive,
                    buttonHot, 
                    buttonPress, 
                    buttonHotS, 
                    buttonPressS)};

			// Both fields start false, so these assignments do run OnStyleChanged. It returns
			// early before the handle exists, and OnLoad applies the style again.
			ApplyChromeStyle = true;
			ApplyToolStripStyle = true;
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			// statusStrip belongs to this form, so it is released only on explicit disposal,
			// before the base dispose.
			if (disposing && statusStrip != null)
			{
				statusStrip.Dispose();
				statusStrip = null;
			}
			base.Dispose(disposing);
		}

		#region construct static members
		static StyledForm()
		{
			// Six positions with 0.25 repeated, going from factor 0.6 to 1.0 at the same point,
			// make a hard step inside the gradient.
			buttonBaseBlend = new Blend();
			buttonBaseBlend.Positions = new float[] { 0.0f, 0.25f, 0.25f, 0.57f, 0.86f, 1.0f };
			buttonBaseBlend.Factors = new float[] { 0.1f, 0.6f, 1.0f, 0.4f, 0.0f, 0.95f };

			#region Button Images init

			// Every image set loads three bitmaps in the order blue, silver, black, matching
			// styleIndex 0, 1 and 2 from OnStyleChanged.
			buttonHot = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonTracking.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonTracking.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonTracking.bmp")
             
};

			buttonPress = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonPressed.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonPressed.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonPressed.bmp")};


			buttonHotS = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonTrackingS.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonTrackingS.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonTrackingS.bmp"),
             
};

			buttonPressS = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonPressedS.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonPressedS.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonPressedS.bmp")};



			// The ActiveNon, Active and Hot sets load the same bitmaps, except that the third
			// style's Active set uses its own resource.
			closeActiveNon = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonCloseA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonCloseA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonCloseA.bmp")};

			closeActive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonCloseA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonCloseA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonCloseAH.bmp")
             };

			closeHot = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonCloseA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonCloseA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonCloseA.bmp")};

			// Inactive glyphs, used by GetImage when the form is not activated and the button is
			// not hovered.
			closeInactive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonCloseI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonCloseI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonCloseI.bmp")
             };


			maxActiveNon = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMaxA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMaxA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMaxA.bmp")};

			maxActive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMaxA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMaxA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMaxAH.bmp")
             };

			maxHot = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMaxA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMaxA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMaxA.bmp")
             };

			maxInactive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMaxI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMaxI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMaxI.bmp")
             };


			// Restore glyphs, loaded once here and handed to both the maximize and the minimize
			// button.
			restoreActiveNon = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonRestoreA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonRestoreA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonRestoreA.bmp")
             };

			restoreActive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonRestoreA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonRestoreA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonRestoreAH.bmp")
             };

			restoreHot = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonRestoreA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonRestoreA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonRestoreA.bmp")
             };

			restoreInactive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonRestoreI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonRestoreI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonRestoreI.bmp")
             };


			minActiveNon = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMinA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMinA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMinA.bmp")
             };

			minActive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMinA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMinA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMinAH.bmp")
             };

			minHot = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMinA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMinA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMinA.bmp")             
};

			minInactive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMinI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMinI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMinI.bmp")
             
};

			// Caption strip bitmaps for active and inactive windows, one per style.
			captionActive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueCaptionA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverCaptionA.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackCaptionA.bmp")
                };

			captionInactive = new Image[] { 
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueCaptionI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverCaptionI.bmp"),
                ImageLoader.LoadBitmap(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackCaptionI.bmp")
                
};
			#endregion

			#region Captionbar
			// Each colour table row is one style, in the same blue, silver, black order as the
			// images.
			captionFontSD = new Color[] {  Color.FromArgb(59, 90,130),
                                         Color.FromArgb(152, 152, 152),
                                         Color.FromArgb(47, 47, 47)};
			captionFontD = new Color[] {  Color.FromArgb(151, 165, 183),
                                        Color.FromArgb(204, 204, 204),
                                        Color.FromArgb(146, 146,146)};
			captionFontActiveSD = new Color[] {  Color.FromArgb(59, 90,130),
                                               Color.FromArgb(53, 110, 176),
                                               Color.FromArgb(174, 209, 226)};
			captionFontActiveD = new Color[] {  Color.FromArgb(151, 165, 183),
                                              Color.FromArgb(138, 138, 138),
                                              Color.FromArgb(225, 225, 213)};
			captionFontInactiveSD = new Color[] {  Color.FromArgb(59, 90,130),
                                                 Color.FromArgb(114, 120, 128),
                                                 Color.FromArgb(47, 47, 47)};
			captionFontInactiveD = new Color[] {  Color.FromArgb(192, 198, 206),
                                                Color.FromArgb(180, 185, 192),
                                                Color.FromArgb(146, 146, 146)};


			// PaintFrame fills the inner border layers with captionBase, captionLight and
			// captionDark, choosing entries by activation.
			captionBaseA = new Color[] {  Color.FromArgb(177, 198, 225),
                                        Color.FromArgb(222, 221, 222),
                                        Color.FromArgb(77, 77, 77)};

			captionBaseI = new Color[] {  Color.FromArgb(204, 214, 226),
                                        Color.FromArgb(240, 240, 240),
                                        Color.FromArgb(159, 159, 159)};

			captionLightA = new Color[] {  Color.FromArgb(194, 217, 247),
                                         Color.FromArgb(187, 186, 186),
                                         Color.FromArgb(102, 102, 102)};

			captionLightI = new Color[] {  Color.FromArgb(212, 222, 236),
                                         Color.FromArgb(224, 224, 224),
                                         Color.FromArgb(171, 171, 171)};

			captionDarkA = new Color[] {  Color.FromArgb(204, 216, 232),
                                        Color.FromArgb(230, 229, 229),
                                        Color.FromArgb(153, 153, 153)};

			captionLineLight = new Color[] {  Color.White,
                                            Color.FromArgb(231, 232, 235),
                                            Color.FromArgb(216, 215, 216)};

			captionLineDark = new Color[] {  Color.FromArgb(86, 125, 176),
                                           Color.FromArgb(114, 120, 128),
                                           Color.FromArgb(51, 51, 51)};



			windowLightA = new Color[] {  Color.FromArgb(215, 229, 247),
                                        Color.FromArgb(230, 232, 237),
                                        Color.FromArgb(178, 177, 178)};

			windowDarkA = new Color[] {  Color.FromArgb(172, 201, 238),
                                       Color.FromArgb(189, 195, 202),
                                       Color.FromArgb(131, 132, 132)};
			#endregion
		}
		#endregion




	}
}
