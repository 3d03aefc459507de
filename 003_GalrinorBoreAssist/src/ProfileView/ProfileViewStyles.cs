/*
 * Shared SkiaSharp colours and stroke effects for the profile view. They cover selection and
 * warning colours, one colour per utility type, and a dotted and a dashed path effect.
 */
using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
    public static class ProfileViewStyles
    {
        public static readonly SKColor Red = SKColors.Red;
        /// <summary>
        /// An alpha of 100 out of 255 makes these variants translucent, so they work as fills under
        /// an opaque outline.
        /// </summary>
        public static readonly SKColor RedTransparent = new SKColor(255,0,0,100);
        public static readonly SKColor Black = SKColors.Black;
        public static readonly SKColor BlackTransparent = new SKColor(100,100,100,100);
        public static readonly SKColor Green = new SKColor(105, 164, 0);

        public static readonly SKColor Blue = new SKColor(8, 16, 206);

        public static readonly SKColor BlueTransparent = new SKColor(8, 16, 206,100);
        public static readonly SKColor CollisionsOrange = new SKColor(229, 119, 0);
        public static readonly SKColor OverbendYellow = new SKColor(255, 226, 0);
        public static readonly SKColor SelectedYellow = new SKColor(255, 196, 36);
        public static readonly SKColor SelectedTransparentYellow = new SKColor(255, 196, 36, 100);

        public static readonly SKColor Gas          = new SKColor(255, 196, 37);
        public static readonly SKColor Water        = new SKColor(0, 0, 204);
        public static readonly SKColor Electric     = new SKColor(255, 0, 51);
        /// <summary>
        /// Phone, Fiber and Cable use the same orange as CollisionsOrange, so colour alone does not
        /// tell them apart.
        /// </summary>
        public static readonly SKColor Phone        = new SKColor(229, 119, 0);
        public static readonly SKColor Fiber        = new SKColor(229, 119, 0);
        public static readonly SKColor Sewer        = new SKColor(0, 153, 51);
        public static readonly SKColor Cable        = new SKColor(229, 119, 0);
        public static readonly SKColor Generic      = new SKColor(63, 200, 255);
        public static readonly SKColor Unknown      = SKColors.Black;

        /// <summary>
        /// Dash intervals are 0 on and 4 off, with phase 2. Zero-length dashes appear as dots only
        /// when the stroke has a round or square cap.
        /// </summary>
        public static readonly SKPathEffect DottedEffect = SKPathEffect.CreateDash(new float[]{0, 4},2);

        /// <summary>
        /// Dash intervals are 2 on and 2 off; the phase of 20 is a whole number of 4-pixel periods.
        /// </summary>
        public static readonly SKPathEffect UtilityDashEffect = SKPathEffect.CreateDash(new float[] {2, 2}, 20);
    }
}
