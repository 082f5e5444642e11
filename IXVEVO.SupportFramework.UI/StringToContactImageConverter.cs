using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using IXVEVO.SupportFramework.Common.AppProperties;

namespace IXVEVO.SupportFramework.UI
{
    // Converts a string to an ImageSource
    public class StringToContactImageConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var strValue = value as string;
            // Null or empty input gives an empty string, not an ImageSource.
            if (string.IsNullOrEmpty(strValue))
                return string.Empty;

            // Check if it's a path of an existing image file
            var strImagePath = SupportAssistantCommon.MainAppPath + @"Resources\images\" + strValue;
            // MainAppPath is joined without a separator, so it needs a trailing backslash:
            // "C:\App\" + "a.png" gives "C:\App\Resources\images\a.png". A file wins over a
            // resource key with the same name.
            if (File.Exists(strImagePath))
                return new BitmapImage(new Uri(strImagePath, UriKind.RelativeOrAbsolute));

            // Else check if it's a key to an ImageSource
            var keyValue = Application.Current.TryFindResource(strValue);
            // The cast throws if the key exists but is not an ImageSource.
            if (keyValue != null) return (ImageSource) keyValue;
            // Null if "ContactDefault" is also missing.
            return (ImageSource)Application.Current.TryFindResource("ContactDefault");
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
