using Xamarin.Forms;

namespace BorePlannerLite.Controls
{
    /// <summary>
    /// A numeric Entry whose keyboard also offers the minus sign. The keyboard is the platform
    /// renderer's part, so the shared control is a plain Entry.
    /// </summary>
    public class NumericEntryWithNegative : Entry
    {
    }
}
