// Stand-in for CommunityToolkit.Maui (not served): the collection extension of
// CommunityToolkit.Maui.Core.Extensions that the view models call.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core.Extensions;

public static class ObservableCollectionExtensions
{
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
}
