/*
 * Turns a download step into a Visibility for WPF bindings. The Option parameter picks the
 * polarity: with Option.Visible the element shows only while downloading. With any other parameter
 * it shows for the steps other than Downloading and Finished. A finished step or a value that is
 * not a step always gives Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using AbCommons.Converter;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.ViewModel.Converter
{
    public class DownloadStepToVisibilityConverter : IValueConverter
    {
         public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(!(value is DownloadItemValueObject.Step))
            {
                return Visibility.Hidden;
            }
            // A parameter that is not an Option, such as a XAML string, yields null and falls to
            // the inverted branch.
            var option = parameter as Option?;

            Visibility visible, inverse;
            if (option == Option.Visible)
            {
                visible = Visibility.Visible;
                inverse = Visibility.Hidden;
            }
            else
            {
                visible = Visibility.Hidden;
                inverse = Visibility.Visible;
            }

            var step = (DownloadItemValueObject.Step) value;
            // Finished wins over the option: both polarities hide on it.
            if (step == DownloadItemValueObject.Step.Finished)
            {
                return Visibility.Hidden;
            }

            if (step == DownloadItemValueObject.Step.Downloading)
            {
                return visible;
            }

            // Example: Option.Visible with a step other than Downloading or Finished returns
            // Hidden; without the option it returns Visible.
            return inverse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
