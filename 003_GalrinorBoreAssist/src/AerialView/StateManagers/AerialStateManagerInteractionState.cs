/*
 * Records whether the pointer is up or down, and on each press whether the add and edit wheels
 * were visible at that moment. This lets a handler know later whether the gesture began with a
 * wheel open.
 */
using Galrinor.BoreAssist.AerialView.Interfaces;

namespace Galrinor.BoreAssist.AerialView.StateManagers
{
    public class AerialStateManagerInteractionState
    {
        public static int None = 0;
        public static int Pressed = 1;

        private readonly IEditFab _editWheel;
        private readonly IFabWheel _addWheel;

        public bool WasAddWheelOpenOnPress { get; private set; }
        public bool WasEditWheelOpenOnPress { get; private set; }
        public int PointerState { get; private set; } = None;

        /// <summary>
        /// With no wheels, both Was…OnPress flags stay false on every press.
        /// </summary>
        public AerialStateManagerInteractionState() 
        {}
        public AerialStateManagerInteractionState(
            IEditFab editWheel,
            IFabWheel addWheel) 
        {
            _editWheel = editWheel;
            _addWheel = addWheel;
        }

        public void PointerPressed() 
        {
            // A null wheel counts as not open, which is what happens when AddUtilityStateManager
            // passes null for both wheels.
            WasAddWheelOpenOnPress = _addWheel != null && _addWheel.IsVisible;
            WasEditWheelOpenOnPress = _editWheel != null && _editWheel.IsVisible;
            PointerState = Pressed;
        }

        public void PointerReleased() 
        {
            PointerState = None;
        }

        public bool IsPointerPressed() 
        {
            return PointerState == Pressed;
        }
    }
}
