/*
 * Label that rebuilds its FormattedText spans from TextToProcess. Every case-insensitive match of
 * HighlightedText gets HighlightColor as its background, and each span copies the label's own font
 * and colour settings. The rebuild runs whenever one of those three bindable properties changes,
 * but only if FormattedText has already been set, because spans are added to the existing object.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Controls;

public class HighlightedLabel : Label
{
    public static readonly BindableProperty TextToProcessProperty =
        BindableProperty.Create(nameof(TextToProcess),
        typeof(string),
        typeof(HighlightedLabel), default(string));

    public static readonly BindableProperty HighlightedTextProperty =
        BindableProperty.Create(nameof(HighlightedText),
        typeof(string),
        typeof(HighlightedLabel), default(string));

    public static readonly BindableProperty HighlightColorProperty =
        BindableProperty.Create(nameof(HighlightColor),
        typeof(Color),
        typeof(HighlightedLabel), Colors.Red);

    public string TextToProcess
    {
        get => (string)GetValue(TextToProcessProperty);
        set => SetValue(TextToProcessProperty, value);
    }

    public string HighlightedText
    {
        get => (string)GetValue(HighlightedTextProperty);
        set => SetValue(HighlightedTextProperty, value);
    }

    public Color HighlightColor
    {
        get => (Color)GetValue(HighlightColorProperty);
        set => SetValue(HighlightColorProperty, value);
    }

    protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        if (propertyName == nameof(TextToProcess) ||
            propertyName == nameof(HighlightedText) ||
            propertyName == nameof(HighlightColor))
        {
            // Without an existing FormattedText there is nowhere to add spans, so nothing is
            // built. Changes to the label's other properties do not trigger a rebuild, and
            // existing spans keep the values they were created with.
            if (FormattedText is not null)
                UpdateHighlighting();
        }
    }

    private void UpdateHighlighting()
    {
        FormattedText?.Spans?.Clear();

        // Null or whitespace text leaves the label with no spans.
        if (string.IsNullOrWhiteSpace(TextToProcess))
            return;

        if (string.IsNullOrWhiteSpace(HighlightedText))
        {
            FormattedText.Spans.Add(GetSpan(TextToProcess));
            return;
        }

        var textToProcess = TextToProcess;
        var highlightedText = HighlightedText.ToLower();
        // Matching compares lower-cased copies, but the slices below are taken from the original
        // text, so matched parts keep their casing.
        int index = textToProcess.ToLower().IndexOf(highlightedText);

        if (index < 0)
        {
            FormattedText.Spans.Add(GetSpan(TextToProcess));
            return;
        }

        var length = HighlightedText.Length;
        // Example: text "Hello hello" with highlight "LO" gives the spans "Hel", highlighted "lo",
        // " hel", highlighted "lo", and a final empty span for the empty remainder.
        do
        {
            if (index > 0)
                FormattedText.Spans.Add(GetSpan(textToProcess[0..index]));
            FormattedText.Spans.Add(GetSpan(textToProcess[index..(index + length)], true));
            // Drops everything up to the end of the match, so the next search starts after it and
            // matches never overlap.
            textToProcess = textToProcess[(index + length)..^0];
            index = textToProcess.ToLower().IndexOf(highlightedText);
        } while (index >= 0);

        FormattedText.Spans.Add(GetSpan(textToProcess));
    }

    private Span GetSpan(string text, bool isHighlighted = false)
    {
        // Spans that are not highlighted reuse the label's BackgroundColor, and a null FontFamily
        // falls back to PoppinsRegular.
        return new Span()
        {
            Text = text,
            BackgroundColor = isHighlighted ? HighlightColor : BackgroundColor,
            FontFamily = FontFamily ?? "PoppinsRegular",
            FontSize = FontSize,
            FontAttributes = FontAttributes,
            LineHeight = LineHeight,
            TextColor = TextColor,
            CharacterSpacing = CharacterSpacing,
            TextTransform = TextTransform,
            TextDecorations = TextDecorations,
            FontAutoScalingEnabled = FontAutoScalingEnabled
        };
    }
}
