/*
 * Concatenates the values of a WPF multi-binding into one string, in binding order and with no
 * separator. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace EdgeBrowserComponent
{
    /// <summary>
    /// Converts multiple text values into a single string.
    /// </summary>
    public class TextAppenderConverter : IMultiValueConverter
    {
        /// <summary>
        /// Combines multiple objects into a single string, 
        /// one after another from the first object given to the last.
        /// </summary>
        /// <param name="values">An array of objects to combine into a string.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>A string with each object combined inside it from the first to the last.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var output = new StringBuilder();
            
            // Null entries add nothing and other values use their ToString, so the values "Back",
            // null and 3 yield "Back3".
            foreach (object emittable in values)
                output.Append(emittable);
                
            // An empty values array yields an empty string.
            return output.ToString();
        }
  
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
