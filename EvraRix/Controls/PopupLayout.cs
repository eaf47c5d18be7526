using Xamarin.Forms;

namespace EvraRix.Controls
{
    /// <summary>
    /// Hosts Content in a RelativeLayout and lays at most one popup over it.
    /// </summary>
    public class PopupLayout : ContentView
    {
        View content;
        View popup;
        readonly RelativeLayout layout;

        public enum PopupLocation
        {
            Top,
            Bottom
        }

        public PopupLayout()
        {
            // The base Content is set only here. The new Content property manages children of
            // layout. Layout's own InputTransparent does not pass on to its children, so a popup
            // still takes taps while layout does not.
            base.Content = layout = new RelativeLayout { CascadeInputTransparent = false };
        }

        /// <summary>
        /// Hides ContentView.Content so that replacing content swaps the child inside layout and
        /// leaves any shown popup in place.
        /// </summary>
        public new View Content
        {
            get { return content; }
            set
            {
                if (content != null)
                    layout.Children.Remove(content);
                content = value;
                // Content fills layout, at its origin and with this view's size.
                layout.Children.Add(content, () => new Rectangle(0, 0, Width, Height));
            }
        }

        public bool IsPopupActive => popup != null;

        /// <summary>
        /// By default the popup covers the same area as this view.
        /// </summary>
        public void ShowPopup(View popupView)
        {
            ShowPopup(popupView,
                    Constraint.Constant(0),
                    Constraint.Constant(0),
                    Constraint.RelativeToParent(p => Width),
                    Constraint.RelativeToParent(p => Height));
        }

        public void ShowPopup(View popupView, Constraint xConstraint, Constraint yConstraint, Constraint widthConstraint = null, Constraint heightConstraint = null)
        {
            // Showing a popup replaces any earlier one, so at most one is ever in the layout.
            DismissPopup();
            popup = popupView;

            // On Android, layout and content stop taking input while a popup shows, and
            // DismissPopup restores this. Content must be set before showing a popup here.
            if (Device.RuntimePlatform == Device.Android)
            {
                layout.InputTransparent = true;
                content.InputTransparent = true;
            }

            // Added after content, so it is drawn on top.
            layout.Children.Add(popup, xConstraint, yConstraint, widthConstraint, heightConstraint);
            // Makes the constraints take effect right away instead of on the next layout pass.
            layout.ForceLayout();
        }

        public void ShowPopup(View popupView, View presenter, PopupLocation location, float paddingX = 0, float paddingY = 0)
        {
            DismissPopup();
            popup = popupView;
            Constraint leftconstraint = null;
            Constraint topconstraint = null;

            if (location == PopupLocation.Bottom)
            {
                leftconstraint = Constraint.RelativeToParent(parent =>
                {
                    // Centers the popup over the presenter using WidthRequest, so WidthRequest
                    // must be set, then moves it by paddingX. For example, X 100, Width 80,
                    // WidthRequest 40 and paddingX 0 give 120.
                    return presenter.X + (presenter.Width - popup.WidthRequest) / 2 + paddingX;
                });

                topconstraint = Constraint.RelativeToParent(parent =>
                {
                    // Places the popup just below the presenter, offset by paddingY.
                    return parent.Y + presenter.Y + presenter.Height + paddingY;
                });
            }
            else
            {
                leftconstraint = Constraint.RelativeToParent(parent =>
                {
                    return presenter.X + (presenter.Width - popup.WidthRequest) / 2 + paddingX;
                });

                topconstraint = Constraint.RelativeToParent(parent =>
                {
                    // Puts the popup's vertical center at the presenter's top, less paddingY. For
                    // example, Y 200, HeightRequest 60 and padding 10 give 160, plus parent.Y.
                    return parent.Y + presenter.Y - popup.HeightRequest / 2 - paddingY;
                });
            }

            ShowPopup(popupView, leftconstraint, topconstraint, null, null);
        }

        /// <summary>
        /// Can be called with no popup shown. It still turns input back on for layout and content.
        /// </summary>
        public void DismissPopup()
        {
            if (popup != null)
            {
                layout.Children.Remove(popup);
                popup = null;
            }

            layout.InputTransparent = false;
            if (content != null)
                content.InputTransparent = false;
        }
    }
}
