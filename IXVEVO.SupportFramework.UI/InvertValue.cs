using System;
using System.Windows.Data;

namespace IXVEVO.SupportFramework.UI
{
    public class InvertValue : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws if value is not a boxed double, such as an int or null. 0.0 gives Infinity,
            // 4.0 gives 0.25.
            double doubleValue = (double)value;
            doubleValue = 1.0 / doubleValue;
            return doubleValue;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Division by zero does not throw here, so only a non-double value reaches the
                // catch, which returns an int 0.
                double doubleValue = (double)value;
                doubleValue = 1.0 / doubleValue;
                return doubleValue;
            }
            catch
            {
                return 0;
            }
        }
    }
}
