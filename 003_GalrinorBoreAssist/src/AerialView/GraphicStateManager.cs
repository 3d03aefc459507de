/*
 * Applies a pointer drag to one worksite graphic. It remembers the last map point, so each call
 * passes the step from the previous point to the new one.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView
{
    public class GraphicStateManager
    {
        private readonly Worksite _worksite;
        private readonly Graphic _graphic;

        private MapPoint _previousPoint;
        public GraphicStateManager(Worksite worksite, Graphic graphic, MapPoint originationPoint) 
        {
            _worksite = worksite;
            _graphic = graphic;
            _previousPoint = originationPoint;
        }

        /// <summary>
        /// Tries the graphic as movable, then scalable, then selectable, and uses the first that
        /// converts; a graphic that is both movable and scalable is only moved. Move and Scale
        /// receive the previous and the new point and advance _previousPoint. Update receives only
        /// the new point and leaves _previousPoint as it was. Returns false, with nothing changed,
        /// when no conversion succeeds.
        /// </summary>
        public bool MoveGraphic(MapPoint pointToMoveTo) 
        {
            IAerialMovable aerialMovable = AerialViewGraphicConverter.ConvertToAerialMovable(_worksite, _graphic);
            if (aerialMovable != null)
            {
                aerialMovable.Move(_previousPoint, pointToMoveTo);
                _previousPoint = pointToMoveTo;

                return true;
            }

            IAerialScalable aerialScalable = AerialViewGraphicConverter.ConvertToAerialScalable(_worksite, _graphic);
            if (aerialScalable != null)
            {
                aerialScalable.Scale(_previousPoint, pointToMoveTo);
                _previousPoint = pointToMoveTo;

                return true;
            }

            IAerialSelectable aerialSelectable = AerialViewGraphicConverter.ConvertToAerialSelectable(_worksite, _graphic);
            if (aerialSelectable != null)
            {
                aerialSelectable.Update(pointToMoveTo);
                return true;
            }

            return false;
        }

    }
}
