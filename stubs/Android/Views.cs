// Stand-in for the Android host (Mono.Android and AndroidX.AppCompat): the view tree, key and
// touch events, colours and drawables, as far as the app's Android code touches them. Views keep
// what the app sets on them; nothing is drawn.
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    /// <summary>
    /// Views hold what the app sets on them and link into a tree through ViewGroup, which sets each
    /// child's Parent. GetLocationInWindow sums Left and Top up that parent chain, and
    /// FindViewTraversal searches the tree depth first from a view.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        public ViewGroup Parent { get; internal set; }

        public bool Enabled { get; set; } = true;

        public bool Clickable { get; set; }

        public Drawable Background { get; set; }

        /// <summary>
        /// The resource id last given to SetBackgroundResource.
        /// </summary>
        public int BackgroundResource { get; private set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>
        /// Places the view within its parent, in pixels.
        /// </summary>
        public void Layout(int left, int top, int right, int bottom)
        {
            // Only this view's own position is stored and children are not placed, whereas
            // Android's layout also runs onLayout, which places a ViewGroup's children.
            Left = left;
            Top = top;
            Width = right - left;
            Height = bottom - top;
        }

        public void GetLocationInWindow(int[] outLocation)
        {
            outLocation[0] = 0;
            outLocation[1] = 0;
            // Adds up only each view's Left and Top, whereas Android also takes each parent's
            // scroll offset and the views' translations into account.
            for (var view = this; view != null; view = view.Parent)
            {
                outLocation[0] += view.Left;
                outLocation[1] += view.Top;
            }
        }

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    public abstract class ViewGroup : View
    {
        private readonly List<View> _children = new();

        protected ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException(
                    "The specified child already has a parent. You must call removeView() on the child's parent first.");
            }

            child.Parent = this;
            _children.Add(child);
        }

        public void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
            }
        }

        internal override View FindViewTraversal(int id) =>
            base.FindViewTraversal(id) ?? _children.Select(child => child.FindViewTraversal(id)).FirstOrDefault(view => view != null);
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
    }

    public enum Keycode
    {
        Back = 4,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public sealed class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0,
    }

    /// <summary>
    /// A touch; the stand-in's window fills the screen, so raw and window coordinates are the same.
    /// </summary>
    public sealed class MotionEvent : Java.Lang.Object
    {
        private MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            RawX = x;
            RawY = y;
        }

        public MotionEventActions Action { get; }

        public float RawX { get; }

        public float RawY { get; }

        /// <summary>
        /// downTime, eventTime and metaState are ignored, whereas Android's event keeps them for
        /// getDownTime, getEventTime and getMetaState.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState) =>
            new(action, x, y);
    }
}

namespace Android.Widget
{
    public class FrameLayout : Android.Views.ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Where long text is cut with an ellipsis; null wraps it.
        /// </summary>
        public Android.Text.TextUtils.TruncateAt? Ellipsize { get; set; }

        public int MinHeight { get; private set; }

        public int MaxHeight { get; private set; }

        // Android's default cursor is a shape drawable.
        public Drawable TextCursorDrawable { get; set; } = new GradientDrawable();

        /// <summary>
        /// Makes the view exactly this many pixels tall.
        /// </summary>
        public void SetHeight(int pixels)
        {
            MinHeight = pixels;
            MaxHeight = pixels;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatEditText : Android.Widget.EditText
    {
        public AppCompatEditText(Context context) : base(context)
        {
        }
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
        public enum TruncateAt
        {
            Start,
            Middle,
            End,
            Marquee,
        }
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static implicit operator int(Color color) => color.ToArgb();
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public int? Tint { get; private set; }

        public void SetTint(int tintColor) => Tint = tintColor;
    }

    public class GradientDrawable : Drawable
    {
        public float CornerRadius { get; private set; }

        public int FillColor { get; private set; }

        public int StrokeWidth { get; private set; }

        public int StrokeColor { get; private set; }

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetColor(int argb) => FillColor = argb;

        public void SetStroke(int width, int color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }
}
