using System;
using System.Windows.Data;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.Preferences
{
    /// <summary>
    /// XElementToBool: IMultiValueConverter converts the passed parameters to Bool (true/false)
    /// </summary>
    public class XElementToBool : IMultiValueConverter
    {
        /// <summary>
        /// Keep track of current Level it is expanded.
        /// </summary>
        private int _currentLevel;


        /// <summary>
        /// Hold on the no of levels it should be expanded.
        /// </summary>
        private int _noOfLevels;

        
        /// <summary>
        /// Convert - IMultiValueConverter interface
        /// </summary>
        /// <param name="values">Data values shared from source to target</param>
        /// <param name="targetType">Destination type</param>
        /// <param name="parameter">Converter parameter</param>
        /// <param name="culture">Culture information</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[1] must be non-null, and the node must carry an "id" attribute. Otherwise an
            // exception escapes, since nothing here catches it.
            XElement node = values[0] as XElement;

            if (node == null || parameter == null)
                return false;

            // Get the id for the current item, and split the levels with "delimiter '>'
            string[] levels = node.Attribute("id").Value.ToString().Split('>');

            // Get the no of Levels it has to be expanded.
            _noOfLevels = levels.Length;


            if (parameter.ToString() == "IsExpanded")
            {
                // _currentLevel lives on the converter instance and never resets, so each true
                // result moves every later call one level deeper. With id "A > B > C" there are 3
                // levels. A first call whose values[1] contains "A" returns true and moves to "B".
                // The last level never expands, because _currentLevel + 1 must stay below 3.
                // Contains is a case-sensitive substring test.
                if ((_currentLevel + 1) < _noOfLevels && values[1].ToString().Contains(levels[_currentLevel].Trim()))
                {
                    _currentLevel++;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ConvertBack - IMultiValueConverter interface
        /// </summary>
        /// <param name="value">Data value shared from target to source</param>
        /// <param name="targetTypes">Source types</param>
        /// <param name="parameter">Converter parameter</param>
        /// <param name="culture">Culture information</param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
