/*
 * Wraps an inner text input in a search field whose IsFocused property runs in both directions.
 * When a binding or caller sets IsFocused, IsFocusedChanged rebinds the border color and focuses
 * or unfocuses the input, hiding the keyboard on unfocus. When the input's own focus changes,
 * OnSearchTextInputFocusChanged writes the new state back into IsFocused, which runs that same
 * handler again. It then swaps the placeholder and padding, and can clear the text on unfocus.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Core.Platform;
using CommunityToolkit.Mvvm.Input;

namespace DALVINOR.Inbox.Mobile.Papyrus.Controls;

public partial class SearchBar : Grid
{
    #region BindableProperties

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(SearchBar), defaultBindingMode: BindingMode.TwoWay);

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }
    public static readonly BindableProperty PlaceholderProperty = 
        BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(SearchBar), defaultBindingMode: BindingMode.OneWay);

    public bool IsFocused
    {
        get => (bool)GetValue(IsFocusedProperty);
        set => SetValue(IsFocusedProperty, value);
    }
    public static readonly BindableProperty IsFocusedProperty =
        BindableProperty.Create(nameof(IsFocused), typeof(bool), typeof(SearchBar), false, BindingMode.TwoWay, propertyChanged: IsFocusedChanged);

    public static readonly BindableProperty ClearWhenUnfocusedProperty =
        BindableProperty.Create(nameof(ClearWhenUnfocused), typeof(bool), typeof(SearchBar), false, BindingMode.OneWay);

    public bool ClearWhenUnfocused
    {
        get => (bool)GetValue(ClearWhenUnfocusedProperty);
        set => SetValue(ClearWhenUnfocusedProperty, value);
    }

    #endregion

    public SearchBar()
    {
        InitializeComponent();

        // IsFocused still has its default of false here, so the border starts bound to
        // BorderStrokeOutlineColor.
        UpdateBorderColor();
    }

    private void UpdateBorderColor()
    {
        // Picks the property name for the binding path: when focused, the path becomes
        // "ThemeViewModel.ActiveBorderColor", resolved against the current BindingContext.
        var activeBorderColor = (IsFocused) ? "ActiveBorderColor" : "BorderStrokeOutlineColor";

        SearchTextInput.SetBinding(TextInput.BorderColorProperty, new Binding($"ThemeViewModel.{activeBorderColor}"));
    }

    private static void IsFocusedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if(bindable is SearchBar searchBar)
        {
            searchBar.UpdateBorderColor();

            if (searchBar.IsFocused)
            {
                searchBar.SearchTextInput.Focus();
            }
            else
            {
                _ = searchBar.SearchTextInput.HideKeyboardAsync();
                searchBar.SearchTextInput.Unfocus();
            }
        }
    }

    private async void OnSearchTextInputFocusChanged(object sender, FocusEventArgs e)
    {
        await Task.Delay(100);
        // Writing through SetValue goes to IsFocusedChanged when the value differs, so bound view
        // models see focus made by the user.
        SetValue(IsFocusedProperty, e.IsFocused);

        // The inner placeholder is cleared while focused and restored from Placeholder when
        // unfocused; padding moves from 44 on the left to 16 on the left and 48 on the right.
        SearchTextInput.Placeholder = (e.IsFocused) ? null : Placeholder;
        SearchTextInput.Padding = (e.IsFocused) ? new Thickness(16, 4, 48, 0) : new Thickness(44, 4, 0, 0);

        if (!e.IsFocused)
        {
            await SearchTextInput.HideKeyboardAsync();

            if (ClearWhenUnfocused)
                Text = string.Empty;
        }
    }

    /// <summary>
    /// The toolkit generates a ClearSearchTextCommand from this method for XAML to bind.
    /// </summary>
    [RelayCommand]
    private void ClearSearchText()
    {
        Text = string.Empty;
        SearchTextInput.Focus();
    }
}
