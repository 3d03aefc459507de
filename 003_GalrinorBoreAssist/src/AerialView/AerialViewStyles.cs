/*
 * Shared static colors for aerial-view graphics: obstacle outline and fill, a highlight, one color
 * per utility kind, tie-down markers and a black fallback for unknown kinds.
 */
using System.Drawing;

namespace Galrinor.BoreAssist.AerialView
{
    public class AerialViewStyles
    {

        public static readonly Color ObstacleOutline = Color.FromArgb(255, 8, 16, 206);
        /// <summary>
        /// Same RGB as the outline but with alpha 100 of 255, so the fill is see-through while the
        /// outline stays opaque.
        /// </summary>
        public static readonly Color ObstacleFill = Color.FromArgb(100, 8, 16, 206);
        /// <summary>
        /// Three-argument FromArgb gives full opacity. This value equals Gas, and Phone, Fiber and
        /// Cable below also share one color.
        /// </summary>
        public static readonly Color HighlightColor = Color.FromArgb(255, 196, 37);
        public static readonly Color Gas = Color.FromArgb(255, 196, 37);
        public static readonly Color Water = Color.FromArgb(0, 0, 204);
        public static readonly Color Electric = Color.FromArgb(255, 0, 51);
        public static readonly Color Phone = Color.FromArgb(229, 119, 0);
        public static readonly Color Fiber = Color.FromArgb(229, 119, 0);
        public static readonly Color Cable = Color.FromArgb(229, 119, 0);
        public static readonly Color Sewer = Color.FromArgb(0, 153, 51);
        public static readonly Color Generic = Color.FromArgb(63, 200, 255);
        public static readonly Color CalrivioYellow = Color.FromArgb(255, 255, 196, 36);
        public static readonly Color Unknown = Color.Black;
        public static readonly Color TieDown = Color.FromArgb(100, 200, 255);

    }
}
