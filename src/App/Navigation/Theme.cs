/*
 * Central palette and icons for the UI. Fields with initialisers get fixed colours when the class
 * is first used, several parsed from StringTable hex strings through ColorTranslator.FromHtml. The
 * rest hold default(Color) until ApplyTheme runs. LoadFullConfig calls ApplyTheme after the
 * configured colour strings are in AppState, so controls built before that would read those
 * defaults. Derived shades are computed from base colours inside ApplyTheme, so the base
 * assignments must come first.
 */
using System.Drawing;
using System.Windows.Forms;
using App.Controls;
using Dialogs;
using Admissions;
using Lib;
using ZenteVia.Properties;

namespace App.Navigation
{
    class Theme
    {
        public static Color BrandColor;
        public static Color AccentColor;
        public static Color SecondaryColor;
        public static Color BackgroundColor;
        public static Color BackgroundFaded;
        public static Color BrandShade;
        public static Color AccentShade;
        public static Color SecondaryShade;
        public static Color BackgroundShade;
        public static Color DefaultTextColor = Color.Black;
        public static Color MutedColor = Color.LightGray;
        public static Color BackgroundTint;
        public static Color FooterColor = ColorTranslator.FromHtml(StringTable.GetString26());
        public static Color WhiteColor = Color.White;
        public static Color DarkPanelColor = Color.FromArgb(40, 40, 40);
        public static Color PanelBaseColor = ColorTranslator.FromHtml(StringTable.GetString185());
        public static Color DarkGrayShade = ControlPaint.Dark(Color.DarkGray, 0f);
        public static Color InputColor = ColorTranslator.FromHtml(StringTable.wxw());
        public static Color ListColor = ColorTranslator.FromHtml(StringTable.tgn());
        public static Color LightestColor = ControlPaint.LightLight(ColorTranslator.FromHtml(StringTable.wxt()));
        public static Color LightColor = ControlPaint.Light(ColorTranslator.FromHtml(StringTable.wxx()));
        public static Color BeigeColor = Color.Beige;
        public static Color InputBackColor = ColorTranslator.FromHtml(StringTable.wxw());
        public static Color TabColor = ColorTranslator.FromHtml(StringTable.wxy());
        public static Color HeaderTextColor;
        public static Color HeaderColor;
        public static Color ShadowColor;
        public static Color TitleBarColor;
        public static Color TitleBarTextColor;
        public static Color LightTextColor;
        public static Color DarkTextColor;
        public static Color BorderColor;
        public static Color PanelColor;
        public static Color ButtonColor;
        public static Color GridColor;
        public static Color HoverColor;
        public static Color SelectionColor;
        public static Color MenuColor;
        public static Color HighlightColor;
        public static Color DisabledColor;
        public static Color LinkColor;
        public static Color ProgressColor;
        public static Color ProgressDarkColor;
        public static Color ProgressBaseColor;
        public static Color ProgressLightColor;
        public static Color SeparatorColor;
        public static Color CyanTint = Color.FromArgb(192, 255, 255);
        public static Color BlueColor = Color.FromArgb(23, 82, 217);
        public static Color NavyColor = Color.FromArgb(19, 26, 36);
        public static Color SlateColor = Color.FromArgb(43, 58, 81);
        public static Color DeepBlueColor = Color.FromArgb(0, 48, 88);
        public static Color SandColor = Color.Beige;
        public static Color TitleColor = ColorTranslator.FromHtml(StringTable.wxz());
        public static Color SubtitleColor = ColorTranslator.FromHtml(StringTable.wya());
        public static Color IconColor = ColorTranslator.FromHtml(StringTable.vun());
        /// <summary>
        /// Null until ApplyTheme loads them from resources.
        /// </summary>
        public static Image PhoneIcon = null;
        public static Image ComputerIcon = null;
        public static Image UserIcon = null;

        /// <summary>
        /// Maps configuration to fields: AppState.SecondaryColor becomes AccentColor,
        /// AppState.MenuColor becomes SecondaryColor, and AppState.PrimaryColor becomes
        /// BackgroundColor. A colour string that FromHtml cannot parse ends the call early, leaving
        /// later fields unset.
        /// </summary>
        public static void ApplyTheme()
        {
            BrandColor = ColorTranslator.FromHtml(StringTable.tgw());
            // Each shade is the PickContrastColor result for its base, so every base must be
            // assigned before its shade.
            BrandShade = ImageExtensions.PickContrastColor(BrandColor);
            AccentColor = ColorTranslator.FromHtml(AppState.SecondaryColor);
            SecondaryColor = ColorTranslator.FromHtml(AppState.MenuColor);
            BackgroundColor = ColorTranslator.FromHtml(AppState.PrimaryColor);
            AccentShade = ImageExtensions.PickContrastColor(AccentColor);
            SecondaryShade = ImageExtensions.PickContrastColor(SecondaryColor);
            BackgroundShade = ImageExtensions.PickContrastColor(BackgroundColor);
            BackgroundTint = ImageExtensions.InvertColor(BackgroundColor, true);
            // Lighter variant of the background produced by BlendColorWithWhite with a factor of
            // 0.8.
            BackgroundFaded = ImageExtensions.BlendColorWithWhite(BackgroundColor, 0.8f);
            HeaderColor = ColorTranslator.FromHtml(StringTable.wxp());
            HeaderTextColor = ColorTranslator.FromHtml(StringTable.wxq());
            ShadowColor = Color.Black;
            // The title bar reuses the header pair, so changing the header strings changes both.
            TitleBarColor = HeaderColor;
            TitleBarTextColor = HeaderTextColor;
            LightTextColor = Color.White;
            DarkTextColor = Color.Black;
            BorderColor = Color.Black;
            PanelColor = PanelBaseColor;
            ButtonColor = ColorTranslator.FromHtml(StringTable.tgm());
            GridColor = ColorTranslator.FromHtml(StringTable.wxr());
            LinkColor = ColorTranslator.FromHtml(StringTable.wxs());
            HoverColor = ColorTranslator.FromHtml(StringTable.wxt());
            SelectionColor = ColorTranslator.FromHtml(StringTable.tha());
            MenuColor = ColorTranslator.FromHtml(StringTable.wxu());
            HighlightColor = ColorTranslator.FromHtml(StringTable.tgw());
            DisabledColor = ColorTranslator.FromHtml(StringTable.wxv());
            ProgressColor = ColorTranslator.FromHtml(StringTable.tiz());
            // ProgressDarkColor darkens ProgressColor by 0.2, while ProgressLightColor is the
            // standard ControlPaint light shade of ProgressBaseColor.
            ProgressDarkColor = ControlPaint.Dark(ProgressColor, 0.2f);
            ProgressBaseColor = ColorTranslator.FromHtml(StringTable.tfx());
            ProgressLightColor = ControlPaint.Light(ProgressBaseColor);
            SeparatorColor = ColorTranslator.FromHtml(StringTable.GetString26());
            // Runs only after every colour field above is assigned.
            FieldFactory.ResetTheme();
            NotificationStack.GetInstance(400, ItemAlignment.Right).ToastFont = FontSet.SmallFont;
            PhoneIcon = Resources.phone;
            ComputerIcon = Resources.computer;
            // Tinted with the SecondaryColor set above, so this must stay after that assignment;
            // the toast font is set on the NotificationStack instance obtained with 400 and right
            // alignment.
            UserIcon = ImageExtensions.ApplyColorOverlay((Image)Resources.user, SecondaryColor);
        }

    }
}
