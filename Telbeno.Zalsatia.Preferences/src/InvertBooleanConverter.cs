/*
 * WPF value converter that negates a boolean in both directions. Convert and ConvertBack share the
 * same logic. Null gives true. Any value whose string form parses as a boolean is negated.
 * Anything else gives false, and an exception gives null.
 */
using System;
using System.Windows.Data;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Preferences
{
    /// <summary>
    /// Invert boolean converter.
    /// </summary>    
    public class InvertBooleanConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Convert to boolean function
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object Convert(Object value, Type targetType,Object parameter, System.Globalization.CultureInfo culture)
        {
            bool boolVal;
            try
            {
                if (value == null)
                {
                    // Null is treated as if it were false, so it comes back as true.
                    return true;
                }

                // Parsing ToString accepts real booleans and strings such as "False"; both are
                // inverted, e.g. "False" gives true.
                if (bool.TryParse(value.ToString(), out boolVal))
                {
                    return !boolVal;
                }
                // On a failed parse, TryParse leaves boolVal false, so input such as "yes" or 1
                // gives false rather than an inverted value.
                return boolVal;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public Object ConvertBack(Object value, Type targetType,Object parameter, System.Globalization.CultureInfo culture)
        {
            bool boolVal;
            try
            {
                if (value == null)
                {
                    // Null going back to the source also becomes true.
                    return true;
                }

                if (bool.TryParse(value.ToString(), out boolVal))
                {
                    return !boolVal;
                }
                // Unparsable input gives false here too. A round trip of a real boolean through
                // both methods restores it.
                return boolVal;
            }
            catch(Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }
    }
}
