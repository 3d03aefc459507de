using Xamarin.Forms;

namespace BorePlannerLite.Controls
{
    /// <summary>
    /// A Picker drawn with a drop-down arrow. The arrow is the platform renderer's part, so the
    /// shared control is a Picker that takes the display binding as a property path.
    /// </summary>
    public class PickerWithArrow : Picker
    {
        /// <summary>
        /// Path of the item property each row shows, e.g. "Name".
        /// </summary>
        public new string ItemDisplayBinding
        {
            get => (base.ItemDisplayBinding as Binding)?.Path;
            set => base.ItemDisplayBinding = new Binding(value);
        }
    }
}
