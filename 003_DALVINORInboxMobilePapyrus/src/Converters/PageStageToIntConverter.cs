/*
 * Maps a DocumentListPageState to one of two configurable doubles for bindings: SearchState for
 * SearchEnabled and DefaultState for any other state. Non-state values pass through unchanged, and
 * converting back throws.
 */
using System.Globalization;
using DALVINOR.Inbox.Mobile.Papyrus.Models;

namespace DALVINOR.Inbox.Mobile.Papyrus.Converters;

public class PageStageToIntConverter : IValueConverter
{
    public double DefaultState { get; set; }

    public double SearchState { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is DocumentListPageState state)
        {
            return state == DocumentListPageState.SearchEnabled ? SearchState : DefaultState;
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
