/*
 * Maps a bound value to an output through a list of Case key/value pairs declared as the
 * converter's XAML content, with Default as the fallback. Convert matches on Key and returns
 * Value; ConvertBack matches on Value and returns Key. A match is either object.Equals or
 * case-insensitive equality of the two ToString results, so a XAML string key "True" matches a
 * bool true. With TypeMode on, the runtime type of the value is matched instead of the value
 * itself.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Symenex.DocumentAnalysis.AddIn.UI.ValueConverters
{
    [ContentProperty("Cases")]
    [ValueConversion(typeof(object), typeof(object))]
    public class SwitchConverter : DependencyObject, IValueConverter
    {
        public SwitchConverter()
        {
            Cases = new Case.Set();
        }

        public static readonly DependencyProperty DefaultProperty
            = DependencyProperty.Register("Default",
                                          typeof(object), typeof(SwitchConverter),
                                          new PropertyMetadata(null));

        public object Default
        {
            get { return GetValue(DefaultProperty); }
            set { SetValue(DefaultProperty, value); }
        }

        public Case.Set Cases { get; set; }

        public bool TypeMode { get; set; }

        /// <summary>
        /// The first matching case in list order wins. Example: the value Visibility.Visible
        /// matches a case with Key "visible", because the ToString forms match when case is
        /// ignored.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (TypeMode)
               value = value == null ? null : value.GetType();

            var matchingCase = Cases.FirstOrDefault(p =>
                object.Equals(p.Key, value) || SafeCompareAsStrings(p.Key, value));

            return matchingCase != null ? matchingCase.Value : Default;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (TypeMode)
                value = value == null ? null : value.GetType();

            var matchingCase = Cases.FirstOrDefault(p =>
                object.Equals(p.Value, value) || SafeCompareAsStrings(p.Value, value));

            return matchingCase != null ? matchingCase.Key : Default;
        }

        /// <summary>
        /// Two nulls count as equal, and one null never equals anything.
        /// </summary>
        private static bool SafeCompareAsStrings(object a, object b)
        {
            if (a == null && b == null)
                return true;

            if (a == null || b == null)
                return false;

            return string.Compare(a.ToString(), b.ToString(), System.StringComparison.OrdinalIgnoreCase) == 0;
        }
    }

    [ContentProperty("Value")]
    public class Case : DependencyObject
    {
        public static readonly DependencyProperty KeyProperty
            = DependencyProperty.Register("Key",
                                          typeof(object), typeof(Case),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value",
                                          typeof(object), typeof(Case),
                                          new PropertyMetadata(null));

        /// <summary>
        /// A strongly typed alias for Key. The getter yields null when Key is not a Type.
        /// </summary>
        public System.Type Type
        {
            get { return Key as System.Type; }
            set { Key = value; }
        }

        public object Key
        {
            get { return GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// A named list type lets XAML hold the cases as content.
        /// </summary>
        public class Set : List<Case>
        {
        }
    }

}
