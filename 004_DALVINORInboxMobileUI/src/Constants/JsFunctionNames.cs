/*
 * Names of JavaScript functions given as strings. HISTORY_BACK names the browser's built-in
 * history.back, while each of the other names must match a function defined by the page's own
 * scripts, with the same spelling and case.
 */
namespace DALVINOR.Inbox.Mobile.UI.Constants
{
	public static class JsFunctionNames
	{
		public const string HISTORY_BACK = "history.back";
		public const string LOCK_SCROLL = "lockScroll";
		public const string UNLOCK_SCROLL = "unlockScroll";
		public const string SCROLL_TO_THE_RIGHT_ON_CLICK = "scrollToTheRightOnClick";
		public const string ADD_SCROLL_END_EVENT_LISTENER = "addScrollEndEventListener";
		public const string SET_INPUT_VALIDATION = "setInputValidation";
		public const string SCROLL_VERTICALLY_TO_TOP = "scrollVerticallyToTop";
		public const string SCROLL_VERTICALLY_TO_BOTTOM = "scrollVerticallyToBottom";
		public const string GET_ELEMENT_COORDINATES = "getElementCoordinates";
		public const string ENABLE_PINCH_ZOOM = "enablePinchZoomGlobally";
        public const string DISABLE_PINCH_ZOOM = "disablePinchZoomGlobally";
        public const string IS_ZOOMED = "isZoomed";
        public const string FIT_CONTENT = "fitContent";

	}
}
