using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace IXVEVO.SupportFramework.UI
{
    /// <summary>
    /// Maps an importance string to a glyph. Values that are not strings, including null, give null
    /// rather than an image.
    /// </summary>
    public class ActionImportanceToImageSourceConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            var ActionImportance = value as string;
            
            if (ActionImportance != null)
            {
                switch (ActionImportance)
                {
                    // "Important" uses the Critical glyph. The match is case-sensitive.
                    case "Important":
                        return new BitmapImage(new Uri(@"../Glyphs/Action - Critical.png", UriKind.RelativeOrAbsolute));

                    case "Information":
                        return new BitmapImage(new Uri(@"../Glyphs/Action - Information.png", UriKind.RelativeOrAbsolute));

                    case "Recommended":
                        return new BitmapImage(new Uri(@"../Glyphs/Action - recommended.png", UriKind.RelativeOrAbsolute));

                    // Any other string, including an empty one, falls back to the help glyph.
                    default:
                        return new BitmapImage(new Uri(@"../Glyphs/Glyphs - help_dark.png", UriKind.RelativeOrAbsolute));
                }
            }
            return null;
        }


        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; the string is not turned back into an importance.
            return string.Empty;
        }
    }

}
