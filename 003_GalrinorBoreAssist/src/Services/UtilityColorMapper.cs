/*
 * Maps each utility type to its drawing colour: SkiaSharp colours from the profile-view styles and
 * System.Drawing colours from the aerial-view styles. Both tables hold the same nine types. A type
 * missing from a table makes its lookup throw KeyNotFoundException, so each new UtilityType needs
 * an entry in both.
 */
using System.Collections.Generic;
using SkiaSharp;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.ProfileView;

namespace Galrinor.BoreAssist.Services
{
    public static class UtilityColorMapper
    {
        /// <summary>
        /// The static initialisers read the style colours once, when the class is first used, and
        /// store the values, so later changes to those style members are not picked up.
        /// </summary>
        static Dictionary<UtilityType, SKColor> _skcolorLookup = new Dictionary<UtilityType, SKColor>
        {
            {UtilityType.Gas, ProfileViewStyles.Gas},
            {UtilityType.Electric, ProfileViewStyles.Electric},
            {UtilityType.Water, ProfileViewStyles.Water},
            {UtilityType.Sewer, ProfileViewStyles.Sewer},
            {UtilityType.Fiber, ProfileViewStyles.Fiber},
            {UtilityType.Phone, ProfileViewStyles.Phone},
            {UtilityType.Cable, ProfileViewStyles.Cable},
            {UtilityType.Generic, ProfileViewStyles.Generic},
            {UtilityType.Unknown, ProfileViewStyles.Unknown },
        };

        static Dictionary<UtilityType, System.Drawing.Color> _colorLookup = new Dictionary<UtilityType, System.Drawing.Color>
        {
            {UtilityType.Gas, AerialView.AerialViewStyles.Gas},
            {UtilityType.Electric, AerialView.AerialViewStyles.Electric},
            {UtilityType.Water, AerialView.AerialViewStyles.Water},
            {UtilityType.Sewer, AerialView.AerialViewStyles.Sewer},
            {UtilityType.Fiber, AerialView.AerialViewStyles.Fiber},
            {UtilityType.Phone, AerialView.AerialViewStyles.Phone},
            {UtilityType.Cable, AerialView.AerialViewStyles.Cable},
            {UtilityType.Generic, AerialView.AerialViewStyles.Generic},
            {UtilityType.Unknown, AerialView.AerialViewStyles.Unknown },
        };


        /// <summary>
        /// Declared as an extension method, so it can be called as type.ToSKColor(); ToColor is a
        /// plain static method.
        /// </summary>
        public static SKColor ToSKColor(this UtilityType type)
        {
            return _skcolorLookup[type];
        }

        public static System.Drawing.Color ToColor(UtilityType type)
        {
            return _colorLookup[type];
        }
    }
}
