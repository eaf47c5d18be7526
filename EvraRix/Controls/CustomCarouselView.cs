/*
 * A CarouselView subclass whose only member is an empty constructor.
 */
using Xamarin.Forms;

namespace EvraRix.Controls
{
    public class CustomCarouselView : CarouselView
    {
        public CustomCarouselView()
        {
        }
    }
}
