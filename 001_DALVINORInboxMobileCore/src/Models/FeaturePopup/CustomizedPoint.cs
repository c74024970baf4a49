/*
 * A mutable 2D point that remembers whether each coordinate was zero when it was constructed.
 */
namespace DALVINOR.Inbox.Mobile.Core.Models.FeaturePopup
{
    public class CustomizedPoint
    {
        public CustomizedPoint(float x, float y)
        {
            X = x;
            Y = y;

            // These flags are fixed at construction, and later changes to X or Y don't update
            // them.
            IsXHadZeroValue = X == 0;
            IsYHadZeroValue = Y == 0;
        }

        public float X { get; set; }
        public float Y { get; set; }
        public bool IsXHadZeroValue { get; }
        public bool IsYHadZeroValue { get; }
    }
}
