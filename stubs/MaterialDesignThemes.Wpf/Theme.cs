// Stand-in for MaterialDesignThemes' theme switch, which is not served here: a theme is a paper
// (background) and a body (text) colour, and SetTheme puts them into the application's resources
// as the brushes MaterialDesignPaper and MaterialDesignBody.
using System.Windows;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public interface ITheme
    {
        Color Paper { get; set; }
        Color Body { get; set; }
    }

    public class Theme : ITheme
    {
        public static Theme Light
        {
            get { return new Theme { Paper = Color.FromRgb(0xFA, 0xFA, 0xFA), Body = Color.FromArgb(0xDD, 0, 0, 0) }; }
        }

        public static Theme Dark
        {
            get { return new Theme { Paper = Color.FromRgb(0x30, 0x30, 0x30), Body = Color.FromArgb(0xDD, 0xFF, 0xFF, 0xFF) }; }
        }

        public Color Paper { get; set; }
        public Color Body { get; set; }

        /// <summary>
        /// Kept with the theme; the stand-in draws no contrast adjustment.
        /// </summary>
        public ColorAdjustment ColorAdjustment { get; set; }
    }

    public static class ThemeExtensions
    {
        public static void SetBaseTheme(this ITheme theme, ITheme baseTheme)
        {
            theme.Paper = baseTheme.Paper;
            theme.Body = baseTheme.Body;
        }
    }

    public class ColorAdjustment
    {
        public float DesiredContrastRatio { get; set; }
        public Contrast Contrast { get; set; }
        public ColorSelection Colors { get; set; }
    }

    public enum Contrast
    {
        None,
        Low,
        Medium,
        High
    }

    public enum ColorSelection
    {
        None,
        Primary,
        Secondary,
        All
    }

    public class PaletteHelper
    {
        private const string PaperKey = "MaterialDesignPaper";
        private const string BodyKey = "MaterialDesignBody";

        /// <summary>
        /// The theme the application's resources hold now; light where they hold none.
        /// </summary>
        public ITheme GetTheme()
        {
            var theme = Theme.Light;
            var resources = Application.Current?.Resources;
            if (resources?[PaperKey] is SolidColorBrush paper) theme.Paper = paper.Color;
            if (resources?[BodyKey] is SolidColorBrush body) theme.Body = body.Color;
            return theme;
        }

        public void SetTheme(ITheme theme)
        {
            var resources = Application.Current?.Resources;
            if (resources == null) return;

            resources[PaperKey] = new SolidColorBrush(theme.Paper);
            resources[BodyKey] = new SolidColorBrush(theme.Body);
        }
    }
}
