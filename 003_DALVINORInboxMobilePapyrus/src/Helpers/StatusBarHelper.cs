/*
 * Holds private integer constants for model-number thresholds and status-bar gap sizes.
 */
namespace DALVINOR.Inbox.Mobile.Papyrus.Helpers;

public class StatusBarHelper
{
    private const int MINIMUM_MODEL_NUMBER_FOR_SAFE_AREA_TOP_GAP = 15;
    private const int MINIMUM_MODEL_NUMBER_FOR_SAFE_AREA_TOP_GAP_PRO_MODEL = 17;
    private const int SAFE_AREA_STATUS_BAR_BOTTOM_GAP_PRO_MODEL = 18;
    private const int SAFE_AREA_STATUS_BAR_BOTTOM_GAP = 5;
}
