using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using IXVEVO.SupportFramework.Common.AppProperties;

namespace IXVEVO.SupportFramework.UI
{
    public class FlowDirectionConverter : IValueConverter
    {
        /// <summary>
        /// The bound value is ignored; the result depends only on the app-wide
        /// IsBidirectionalLanguage flag.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (SupportAssistantCommon.IsBidirectionalLanguage)
                return FlowDirection.RightToLeft;
            return FlowDirection.LeftToRight;
        }

        /// <summary>
        /// Mirrors Convert and returns a FlowDirection, not a source value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (SupportAssistantCommon.IsBidirectionalLanguage)
                return FlowDirection.RightToLeft;
            return FlowDirection.LeftToRight;
        }
    }
}
