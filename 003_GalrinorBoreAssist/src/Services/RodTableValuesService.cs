/*
 * Turns the selected bore's rod-by-rod plan into formatted table rows, one row per plan point.
 * Each row gets distances and angles formatted by RodTableValueFormatter for the rig
 * configuration, plus a running drilled length. It also gets a highlight chosen from hazard
 * collisions found by DORROVANHelper or from the bend limits of the bore's equipment.
 */
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.dorrovan;
using Galrinor.BoreAssist.Dtos;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
    public class RodTableValuesService
    {
        public static List<RodTableValues> RodTableValues(Worksite worksite, RigConfiguration config)
        {
            var bore = worksite.SelectedBore;
            var rodByRods = bore.GetRodByRodPlan().ToList();
            double prevLength = 0;
            // These fallback rod lengths apply when the bore has no equipment.
            var firstRodLength = bore.Equipment?.FirstRodLength ?? 2.1;
            var rodLength = bore.Equipment?.RodLength ?? 3;
            var list = new List<RodTableValues>();
            var formatter = new RodTableValueFormatter(config);
            var collisions = DORROVANHelper.HazardCollisions(worksite);

            for (var i = 0; i < rodByRods.Count; i++)
            {
                // Collisions are matched against the previous rod's index, so a collision on rod k
                // marks row k+1. Row 0 checks index 0, but RodValueHighlight never marks row 0 as
                // a collision.
                int previousIndex = i == 0 ? i : i - 1;
                // Length shows the length reached before this row's rod is added. Elevation is the
                // start elevation plus Y, and depth is the topography height at X minus Y. A
                // positive Z prints with R; anything else prints with L and the sign dropped, so
                // zero prints as L.
                list.Add(new RodTableValues
                {
                    RodNumber = i.ToString(),
                    Distance = formatter.GetFormattedDistanceValue(rodByRods[i].X),
                    LeftRight = rodByRods[i].Z > 0
                        ? "R" + formatter.GetFormattedDistanceValue(rodByRods[i].Z)
                        : "L" + formatter.GetFormattedDistanceValue(-1 * rodByRods[i].Z),
                    Length = formatter.GetFormattedDistanceValue(prevLength),
                    Elevation = formatter.GetFormattedDistanceValue(bore.StartElevation + rodByRods[i].Y),
                    Depth = formatter.GetFormattedDistanceValue(bore.GetTopographyHeight(rodByRods[i].X) - rodByRods[i].Y),
                    Pitch = formatter.GetFormattedAngle(rodByRods[i].Pitch),
                    Azimuth = formatter.GetFormattedAngle(rodByRods[i].Azimuth),
                    BendRadius = formatter.GetFormattedDistanceValue(rodByRods[i].RadiusOver),
                    Highlight = RodValueHighlight(rodByRods[i], bore.Equipment, collisions.Any(c => c.RodIndex == previousIndex), i)
                });
                // The first rod adds firstRodLength and each later rod adds rodLength, so with the
                // fallbacks 2.1 and 3 the rows read 0, 2.1, 5.1, 8.1.
                prevLength += i == 0 ? firstRodLength : rodLength;
            }

            return list;
        }

        /// <summary>
        /// A collision outranks an overbend, so a row is marked Collision even when it is also
        /// overbent.
        /// </summary>
        private static Highlight RodValueHighlight(RodPoint point, DrillEquipment equipment, bool isCollision, int index)
        {
            var highlight = Highlight.None;
            if (index != 0 && isCollision)
            {
                highlight = Highlight.Collision;
            }
            else if (IsOverbend(point.RadiusOver, equipment))
            {
                highlight = Highlight.Overbend;
            }
            return highlight;
        }

        /// <summary>
        /// A radius below either the rod or the pipe bend limit counts as an overbend; with no
        /// equipment, nothing is an overbend.
        /// </summary>
        private static bool IsOverbend(double bendRadius, DrillEquipment equipment)
        {
            if (equipment != null)
            {
                return bendRadius < equipment.RodBendLimit || bendRadius < equipment.PipeBendLimit;
            }
            return false;
        }
    }
}
