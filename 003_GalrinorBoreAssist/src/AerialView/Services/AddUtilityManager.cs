/*
 * Builds a utility line one point at a time. Each accepted point is appended to the public point
 * list, and the whole in-progress line is redrawn as gas utility graphics that replace the
 * previous ones. Clearing empties both the points and the drawn graphics.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Services
{
    public class AddUtilityManager
    {
        public List<MapPoint> InProgressUtilityPoints;
        private IAerialViewOverlayService _aerialService;

        /// <summary>
        /// This is true once graphics exist for the in-progress line, not merely when the point
        /// list is non-empty.
        /// </summary>
        public bool IsAddingUtility
        {
            get { return _inProgressUtilityGraphics.Count > 0; }
        }

        private List<Graphic> _inProgressUtilityGraphics = new List<Graphic>();

        public AddUtilityManager(IAerialViewOverlayService aerialService)
        {
            _aerialService = aerialService;
            InProgressUtilityPoints = new List<MapPoint>();
        }

        public void RemoveInProgressUtility()
        {
            InProgressUtilityPoints.Clear();
            _aerialService.RemoveUtilityGraphics(_inProgressUtilityGraphics);
            _inProgressUtilityGraphics.Clear();
        }

        public void AddInProgressUtility(MapPoint nextUtilityPoint)
        {
            // A point whose X and Y both equal those of an earlier point is dropped without any
            // redraw.
            if (!IsDuplicatePoint(nextUtilityPoint))
            {
                // The old graphics come off first, so after the list grows only one drawing of the
                // line, built from all points, remains.
                _aerialService.RemoveUtilityGraphics(_inProgressUtilityGraphics);
                InProgressUtilityPoints.Add(nextUtilityPoint);
                _inProgressUtilityGraphics = _aerialService.AddUtility(InProgressUtilityPoints, UtilityType.Gas);
            }
        }
        private bool IsDuplicatePoint(MapPoint point)
        {
            return InProgressUtilityPoints.Any(p => p.X == point.X && p.Y == point.Y);
        }
    }
}
