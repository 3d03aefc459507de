/*
 * Starts placing a new target by drawing a placeholder target graphic at the tapped map point and
 * highlighting it. The graphic is kept so it can later be taken off the map.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Services
{
    public class AddTargetManager
    {
        private Graphic _inProgressTargetGraphic;
        private IAerialViewOverlayService _aerialService;

        public AddTargetManager(IAerialViewOverlayService aerialService)
        {
            _aerialService = aerialService;
        }

        public void StartAddTarget(MapPoint mapPoint)
        {
            // The map point's X becomes the longitude and its Y the latitude. The target itself is
            // a default TargetPoint.
            _inProgressTargetGraphic = _aerialService.AddTargetPoint(new Location() {Longitude = mapPoint.X, Latitude = mapPoint.Y}, new TargetPoint());
            _aerialService.HighlightGraphic(_inProgressTargetGraphic);
        }        

        public void RemoveInProgressTarget()
        {
            _aerialService.RemoveTargetGraphic(_inProgressTargetGraphic);
        }
    }
}
