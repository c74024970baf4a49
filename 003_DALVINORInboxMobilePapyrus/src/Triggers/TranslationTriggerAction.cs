/*
 * Animates the target element to the set TranslationX and TranslationY offsets over 250
 * milliseconds with the chosen easing.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Triggers;

public class TranslationTriggerAction : TriggerAction<VisualElement>
{
    public TranslationTriggerAction()
    {

    }

    public double TranslationX { get; set; }
    public double TranslationY { get; set; }
    public Easing Easing { get; set; }

    protected override async void Invoke(VisualElement view)
    {
        await view.TranslateTo(TranslationX, TranslationY, 250, Easing);
    }
}
