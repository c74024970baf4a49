/*
 * Holds the font-size and line-height values for each text style in up to three tiers, large,
 * default and small, which CustomTheme reads when it builds its themes. Sizes are CSS pixel
 * strings that keep their px unit, and line heights are unitless doubles that multiply the size.
 * For example, Button at the default tier is 16px × 1.5 = 24px per line, at large 18px × 1.44 ≈
 * 25.9px, and at small 14px × 1.57 ≈ 22.0px.
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants.CustomThemeDetails.Fonts
{
	public static class FontDetails
	{
        public const string BUTTON_LARGE_FONT_SIZE = "18px";
		public const string BUTTON_DEFAULT_FONT_SIZE = "16px";
        public const string BUTTON_SMALL_FONT_SIZE = "14px";

		public const double BUTTON_LARGE_LINE_HEIGHT = 1.44;
		public const double BUTTON_DEFAULT_LINE_HEIGHT = 1.5;
		public const double BUTTON_SMALL_LINE_HEIGHT = 1.57;

        public const string H2_LARGE_FONT_SIZE = "26px";
		public const string H2_DEFAULT_FONT_SIZE = "24px";
        public const string H2_SMALL_FONT_SIZE = "22px";

        /// <summary>
        /// Large and small both use 1.5 while the default uses 1.39, so the line boxes are 39px,
        /// about 33.4px and 33px: small H2 lines are nearly as tall as default ones.
        /// </summary>
        public const double H2_LARGE_LINE_HEIGHT = 1.5;
		public const double H2_DEFAULT_LINE_HEIGHT = 1.39;
		public const double H2_SMALL_LINE_HEIGHT = 1.5;

		/// <summary>
		/// H3 has only default-tier values, and every theme in CustomTheme uses them.
		/// </summary>
		public const string H3_DEFAULT_FONT_SIZE = "24px";
		public const double H3_DEFAULT_LINE_HEIGHT = 1.23;

		public const string H4_LARGE_FONT_SIZE = "22px";
		public const string H4_DEFAULT_FONT_SIZE = "20px";
        public const string H4_SMALL_FONT_SIZE = "18px";

        /// <summary>
        /// CustomTheme uses this value as H4's line height in the large theme: 22px × 1.36 ≈
        /// 29.9px.
        /// </summary>
        public const double H4_LARGE_FONT_HEIGHT = 1.36;
		public const double H4_DEFAULT_LINE_HEIGHT = 1.4;
		public const double H4_SMALL_LINE_HEIGHT = 1.44;

        public const string H5_LARGE_FONT_SIZE = "18px";
		public const string H5_DEFAULT_FONT_SIZE = "16px";
        public const string H5_SMALL_FONT_SIZE = "14px";

        public const double H5_LARGE_LINE_HEIGHT = 1.44;
		public const double H5_DEFAULT_LINE_HEIGHT = 1.5;
		public const double H5_SMALL_LINE_HEIGHT = 1.57;

        public const string H6_LARGE_FONT_SIZE = "14px";
        public const string H6_DEFAULT_FONT_SIZE = "12px";
        public const string H6_SMALL_FONT_SIZE = "10px";

        public const double H6_LARGE_LINE_HEIGHT = 1.57;
		public const double H6_DEFAULT_LINE_HEIGHT = 1.65;
		public const double H6_SMALL_LINE_HEIGHT = 1.8;

        public const string SUBTITLE1_LARGE_FONT_SIZE = "20px";
		public const string SUBTITLE1_DEFAULT_FONT_SIZE = "18px";
		public const string SUBTITLE1_SMALL_FONT_SIZE = "16px";

        public const double SUBTITLE1_LARGE_LINE_HEIGHT = 1.4;
        /// <summary>
        /// The default tier's 1.3 is below both other tiers. That gives 18 × 1.3 = 23.4px, while
        /// small gives 16 × 1.5 = 24px, so small Subtitle1 lines come out taller than default ones.
        /// </summary>
        public const double SUBTITLE1_DEFAULT_LINE_HEIGHT = 1.3;
        public const double SUBTITLE1_SMALL_LINE_HEIGHT = 1.5;

        public const string SUBTITLE2_LARGE_FONT_SIZE = "16px";
		public const string SUBTITLE2_DEFAULT_FONT_SIZE = "14px";
		public const string SUBTITLE2_SMALL_FONT_SIZE = "12px";

        public const double SUBTITLE2_LARGE_LINE_HEIGHT = 1.5;
		public const double SUBTITLE2_DEFAULT_LINE_HEIGHT = 1.57;
		public const double SUBTITLE2_SMALL_LINE_HEIGHT = 1.65;

        public const string BODY1_LARGE_FONT_SIZE = "18px";
		public const string BODY1_DEFAULT_FONT_SIZE = "16px";
		public const string BODY1_SMALL_FONT_SIZE = "14px";

        public const double BODY1_LARGE_LINE_HEIGHT = 1.55;
        public const double BODY1_DEFAULT_LINE_HEIGHT = 1.34;
        public const double BODY1_SMALL_LINE_HEIGHT = 1.57;

		public const string OVERLINE_LARGE_FONT_SIZE = "14px";
        public const string OVERLINE_DEFAULT_FONT_SIZE = "12px";
        /// <summary>
        /// The small overline values equal the default ones, so only the large tier changes how
        /// overlines look.
        /// </summary>
        public const string OVERLINE_SMALL_FONT_SIZE = "12px";

        public const double OVERLINE_LARGE_LINE_HEIGHT = 1.57;
		public const double OVERLINE_DEFAULT_LINE_HEIGHT = 1.65;
        public const double OVERLINE_SMALL_LINE_HEIGHT = 1.65;
    }
}
