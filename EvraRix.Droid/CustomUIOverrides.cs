/*
 * Customises how the Xamarin.Forms views draw on Android by registering four renderers that run
 * when an element is attached to its native control. The list view loses its row dividers, and the
 * navigation page's action bar icon is replaced with a transparent one. Plain labels get the
 * bundled Futura typeface and the element's font size. HTML labels get the same font setup, and
 * their text is then parsed as HTML with tappable links.
 */
using Android.Graphics.Drawables;
using EvraRix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Util;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AndroidX.Core.Text;

[assembly: ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(CustomListViewRenderer))]
[assembly: ExportRenderer(typeof(NavigationPage), typeof(CustomNavigationRenderer))]
[assembly: ExportRenderer(typeof(Label), typeof(FontLabelRenderer))]
[assembly: ExportRenderer(typeof(EvraRix.Controls.HtmlLabel), typeof(HtmlLabelRenderer))]

namespace EvraRix.Droid
{
    /// <summary>
    /// Keeps the stock list view behaviour and only changes the native separator after the base
    /// class has created Control.
    /// </summary>
    public class CustomListViewRenderer : ListViewRenderer
    {
        public CustomListViewRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);
            //remove dividers from listview
            Control.DividerHeight = 0;
            // Both a zero height and a transparent drawable are set, so neither a line nor a gap
            // is drawn between rows.
            Control.Divider = new ColorDrawable(Android.Graphics.Color.Transparent);
        }
    }
    public class CustomNavigationRenderer : NavigationRenderer
    {
        public CustomNavigationRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            //hide icon on navigation menu
            var activity = (Android.App.Activity)this.Context;
            // Assumes the renderer's Context is the hosting Activity and that it has an action
            // bar. The icon slot stays but draws nothing.
            activity.ActionBar.SetIcon(
                new ColorDrawable(Xamarin.Forms.Color.Transparent.ToAndroid()));

        }
    }
    public class FontLabelRenderer : LabelRenderer
    {
        public FontLabelRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                //set custom font depending on the Bold attribute
                var label = Control;
                // Only an exact Bold value picks the bold file. Bold combined with Italic falls
                // through to the regular font.
                if (e.NewElement.FontAttributes == FontAttributes.Bold)
                {
                    label.Typeface = Typeface.CreateFromAsset(Context.Assets, "FuturaLT-Bold.ttf");
                }
                else
                {
                    label.Typeface = Typeface.CreateFromAsset(Context.Assets, "FuturaLT.ttf");
                }
                // The Android TextSize setter reads the value in scaled pixels, so a FontSize of
                // 14 becomes 14sp.
                label.TextSize = (float)e.NewElement.FontSize;
            }
        }
    }
    public class HtmlLabelRenderer : LabelRenderer
    {
        public HtmlLabelRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                var label = Control;

                if (e.NewElement.FontAttributes == FontAttributes.Bold)
                {
                    label.Typeface = Typeface.CreateFromAsset(Context.Assets, "FuturaLT-Bold.ttf");
                }
                else
                {
                    label.Typeface = Typeface.CreateFromAsset(Context.Assets, "FuturaLT.ttf");
                }

                label.TextSize = (float)e.NewElement.FontSize;
                // Parses the current native text as HTML in legacy mode through a throwaway
                // TextView, then copies the resulting spanned text back. This runs after the
                // typeface and size are set.
                label.TextFormatted = new TextView(Context) { TextFormatted = HtmlCompat.FromHtml(Control.Text, HtmlCompat.FromHtmlModeLegacy) }.TextFormatted;
                // Without LinkMovementMethod, links in the parsed HTML would show but could not be
                // tapped.
                label.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            }
        }
    }
}
