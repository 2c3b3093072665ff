/*
 * Converts a string to a CommunicationType for WPF bindings with a case-insensitive Enum.Parse,
 * and converts back by returning the enum's name.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System;
using System.Xml.Serialization;
using LandeTra;


namespace TCDWedge
{
    public class StringToCommTypeEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty string yields the enum's zero value, and a name that matches no member
            // makes Enum.Parse throw.
            if (String.IsNullOrEmpty(value.ToString()))
                return default(CommunicationType);

            return (CommunicationType)Enum.Parse(typeof(CommunicationType), value.ToString(), true);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString();
        }
    }


}    //  Namespace TCDWedge
