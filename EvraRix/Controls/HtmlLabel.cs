/*
 * A Label subclass whose only member is an empty constructor.
 */
using Xamarin.Forms;

namespace EvraRix.Controls
{
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {         
        }
    }
}
