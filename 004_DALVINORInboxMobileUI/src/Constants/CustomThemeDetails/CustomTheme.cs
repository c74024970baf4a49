/*
 * Builds three MudBlazor themes that share colours and differ only in text sizing, which they take
 * from the FontDetails constants. Each theme sets the same ten text styles with the same font
 * weights; only the size and line-height constants change from theme to theme. The fields are
 * readonly, but that fixes only the reference: the MudTheme objects and their palettes are still
 * settable, so an edit made at runtime is seen by every later reader of that field.
 */
using DALVINOR.Inbox.Mobile.UI.Constants.CustomThemeDetails.Fonts;
using MudBlazor;

namespace DALVINOR.Inbox.Mobile.UI.Constants.CustomThemeDetails
{
    /// <summary>
    /// Being a static class, all three fields are built by the type initializer on first access to
    /// any member. An exception in any initializer surfaces as a TypeInitializationException, and
    /// after that every later access to the class throws as well.
    /// </summary>
    public static class CustomTheme
    {
        /// <summary>
        /// This is declared first because static field initializers run in textual order and the
        /// two themes below read DefaultTheme.PaletteLight. Declared after them, it would still be null
        /// at that point and type initialisation would throw. The light palette leaves Background
        /// unset, so MudBlazor's default applies there; the dark palette sets it. Line heights are
        /// unitless multipliers of the font size: Body1 at 16px × 1.34 gives about 21.4px. Button
        /// TextTransform "none" keeps labels as written instead of MudBlazor's uppercase. If no
        /// font face named "PoppinsRegular" is loaded, the browser falls back to its default font.
        /// </summary>
        public static readonly MudTheme DefaultTheme = new MudTheme()
        {

            PaletteLight = new PaletteLight()
            {
                Primary = "#1C80CF",
                Secondary = "#35454C",
                Tertiary = "#526A76",
                TextPrimary = "#263238",
                TextSecondary = "#35454C",
                Surface = "#FAFAFA",
                Dark = "#7E96A1",
                AppbarBackground = "#FFFFFF",
                DrawerIcon = "#282E38",
                Success = "#DBE8CF",
                SuccessContrastText = "#496F27",
                Error = "#CF392E",
                Warning = "#B08620"
            },

            PaletteDark = new PaletteDark()
            {
                Primary = "#75BEF8",
                Secondary = "#F5F5F5",
                Tertiary = "#E0E0E0",
                TextPrimary = "#FFFFFF",
                TextSecondary = "#F5F5F5",
                Surface = "#2c2c2c",
                Dark = "#9E9E9E",
                Background = "#212121",
                AppbarBackground = "#2c2c2c",
                DrawerIcon = "#FFFFFF",
                Success = "#E5EEDD",
                SuccessContrastText = "#496F27",
                Error = "#F88A82",
                Warning = "#FCCC55"
            },

            Typography = new Typography()
            {
                Default = new Default()
                {
                    FontFamily = new[] { "PoppinsRegular" }
                },
                H2 = new H2()
                {
                    FontSize = FontDetails.H2_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.H2_DEFAULT_LINE_HEIGHT,
                    FontWeight = 600
                },
                H3 = new H3()
                {
                    FontSize = FontDetails.H3_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.H3_DEFAULT_LINE_HEIGHT,
                    FontWeight = 600
                },
                H4 = new H4()
                {
                    FontSize = FontDetails.H4_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.H4_DEFAULT_LINE_HEIGHT,
                    FontWeight = 600
                },
                H5 = new H5()
                {
                    FontSize = FontDetails.H5_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.H5_DEFAULT_LINE_HEIGHT,
                    FontWeight = 500
                },
                H6 = new H6()
                {
                    FontSize = FontDetails.H6_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.H6_DEFAULT_LINE_HEIGHT,
                    FontWeight = 500
                },
                Subtitle1 = new Subtitle1()
                {
                    FontSize = FontDetails.SUBTITLE1_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.SUBTITLE1_DEFAULT_LINE_HEIGHT,
                    FontWeight = 500
                },
                Subtitle2 = new Subtitle2()
                {
                    FontSize = FontDetails.SUBTITLE2_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.SUBTITLE2_DEFAULT_LINE_HEIGHT,
                    FontWeight = 400
                },
                Body1 = new Body1()
                {
                    FontSize = FontDetails.BODY1_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.BODY1_DEFAULT_LINE_HEIGHT,
                    FontWeight = 400
                },
                Button = new MudBlazor.Button()
                {
                    TextTransform = "none",
                    FontSize = FontDetails.BUTTON_DEFAULT_FONT_SIZE,
                    FontWeight = 500,
                    LineHeight = FontDetails.BUTTON_DEFAULT_LINE_HEIGHT
                },
                Overline = new Overline()
                {
                    FontSize = FontDetails.OVERLINE_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.OVERLINE_DEFAULT_LINE_HEIGHT,
                    FontWeight = 700
                }
            }
        };

        /// <summary>
        /// PaletteLight and PaletteDark are assigned by reference from DefaultTheme, so a colour changed
        /// at runtime on any theme shows in all three. Each style takes its _LARGE_ constants
        /// except H3, which keeps the default size and line height in every theme. Body1 here is
        /// 18px × 1.55, about 27.9px per line against about 21.4px in the default theme.
        /// </summary>
        public static readonly MudTheme LargeFontsTheme = new MudTheme
        {
            PaletteLight = DefaultTheme.PaletteLight,
            PaletteDark = DefaultTheme.PaletteDark,

            Typography = new Typography()
            {
                Default = new Default { FontFamily = new[] { "PoppinsRegular" } },

                H2 = new H2
                {
                    FontSize = FontDetails.H2_LARGE_FONT_SIZE,
                    LineHeight = FontDetails.H2_LARGE_LINE_HEIGHT,
                    FontWeight = 600
                },
                H3 = new H3
                {
                    FontSize = FontDetails.H3_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.H3_DEFAULT_LINE_HEIGHT,
                    FontWeight = 600
                },
                H4 = new H4
                {
                    FontSize = FontDetails.H4_LARGE_FONT_SIZE,
                    LineHeight = FontDetails.H4_LARGE_FONT_HEIGHT,
                    FontWeight = 600
                },
                H5 = new H5
                {
                    FontSize = FontDetails.H5_LARGE_FONT_SIZE,
                    LineHeight = FontDetails.H5_LARGE_LINE_HEIGHT,
                    FontWeight = 500
                },
                H6 = new H6
                {
                    FontSize = FontDetails.H6_LARGE_FONT_SIZE,
                    LineHeight = FontDetails.H6_LARGE_LINE_HEIGHT,
                    FontWeight = 500
                },
                Subtitle1 = new Subtitle1
                {
                    FontSize = FontDetails.SUBTITLE1_LARGE_FONT_SIZE,
                    LineHeight = FontDetails.SUBTITLE1_LARGE_LINE_HEIGHT,
                    FontWeight = 500
                },
                Subtitle2 = new Subtitle2
                {
                    FontSize = FontDetails.SUBTITLE2_LARGE_FONT_SIZE,
                    LineHeight = FontDetails.SUBTITLE2_LARGE_LINE_HEIGHT,
                    FontWeight = 400
                },
                Body1 = new Body1
                {
                    FontSize = FontDetails.BODY1_LARGE_FONT_SIZE,
                    LineHeight = FontDetails.BODY1_LARGE_LINE_HEIGHT,
                    FontWeight = 400
                },
                Button = new MudBlazor.Button
                {
                    TextTransform = "none",
                    FontSize = FontDetails.BUTTON_LARGE_FONT_SIZE,
                    FontWeight = 500,
                    LineHeight = FontDetails.BUTTON_LARGE_LINE_HEIGHT
                },
                Overline = new Overline
                {
                    FontSize = FontDetails.OVERLINE_LARGE_FONT_SIZE,
                    LineHeight = FontDetails.OVERLINE_LARGE_LINE_HEIGHT,
                    FontWeight = 700
                }
            }
        };

        /// <summary>
        /// Shares the palette objects with the other two themes and keeps the H3 default, like
        /// LargeFontsTheme. Body1 here is 14px × 1.57, about 22.0px per line against about 21.4px
        /// in the default theme. H6 drops to 10px × 1.8, which gives 18px lines. Overline uses the
        /// small constants, but they equal the default ones (12px, 1.65), so overlines look the
        /// same here as in the default theme.
        /// </summary>
        public static readonly MudTheme SmallFontsTheme = new MudTheme
        {
            PaletteLight = DefaultTheme.PaletteLight,
            PaletteDark = DefaultTheme.PaletteDark,

            Typography = new Typography()
            {
                Default = new Default { FontFamily = new[] { "PoppinsRegular" } },

                H2 = new H2
                {
                    FontSize = FontDetails.H2_SMALL_FONT_SIZE,
                    LineHeight = FontDetails.H2_SMALL_LINE_HEIGHT,
                    FontWeight = 600
                },
                H3 = new H3
                {
                    FontSize = FontDetails.H3_DEFAULT_FONT_SIZE,
                    LineHeight = FontDetails.H3_DEFAULT_LINE_HEIGHT,
                    FontWeight = 600
                },
                H4 = new H4
                {
                    FontSize = FontDetails.H4_SMALL_FONT_SIZE,
                    LineHeight = FontDetails.H4_SMALL_LINE_HEIGHT,
                    FontWeight = 600
                },
                H5 = new H5
                {
                    FontSize = FontDetails.H5_SMALL_FONT_SIZE,
                    LineHeight = FontDetails.H5_SMALL_LINE_HEIGHT,
                    FontWeight = 500
                },
                H6 = new H6
                {
                    FontSize = FontDetails.H6_SMALL_FONT_SIZE,
                    LineHeight = FontDetails.H6_SMALL_LINE_HEIGHT,
                    FontWeight = 500
                },
                Subtitle1 = new Subtitle1
                {
                    FontSize = FontDetails.SUBTITLE1_SMALL_FONT_SIZE,
                    LineHeight = FontDetails.SUBTITLE1_SMALL_LINE_HEIGHT,
                    FontWeight = 500
                },
                Subtitle2 = new Subtitle2
                {
                    FontSize = FontDetails.SUBTITLE2_SMALL_FONT_SIZE,
                    LineHeight = FontDetails.SUBTITLE2_SMALL_LINE_HEIGHT,
                    FontWeight = 400
                },
                Body1 = new Body1
                {
                    FontSize = FontDetails.BODY1_SMALL_FONT_SIZE,
                    LineHeight = FontDetails.BODY1_SMALL_LINE_HEIGHT,
                    FontWeight = 400
                },
                Button = new MudBlazor.Button
                {
                    TextTransform = "none",
                    FontSize = FontDetails.BUTTON_SMALL_FONT_SIZE,
                    FontWeight = 500,
                    LineHeight = FontDetails.BUTTON_SMALL_LINE_HEIGHT
                },
                Overline = new Overline
                {
                    FontSize = FontDetails.OVERLINE_SMALL_FONT_SIZE,
                    LineHeight = FontDetails.OVERLINE_SMALL_LINE_HEIGHT,
                    FontWeight = 700
                }
            }
        };
    }
}
