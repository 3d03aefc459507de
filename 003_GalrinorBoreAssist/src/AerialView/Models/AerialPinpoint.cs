/*
 * Wraps a pinpoint together with its worksite so the aerial view can remove it or relocate it
 * through IAerialSelectable.
 */
using Esri.ArcGISRuntime.Geometry;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class AerialPinpoint : IAerialSelectable
  {
    public Pinpoint Pinpoint;

    private Worksite _worksite;

    public AerialPinpoint(Pinpoint pinpoint,
                          Worksite worksite)
    {
      Pinpoint = pinpoint;
      _worksite = worksite;
    }

    public void Remove()
    {
      _worksite.Pinpoints.Remove(Pinpoint);
    }

    public void Update(MapPoint mapPoint)
    {
      // The lookup is by Id, not by reference. If no pinpoint matches, Update changes nothing. If
      // one matches, the field is rebound to the worksite's instance.
      var selectedPinpoint = _worksite.Pinpoints.FirstOrDefault(a => a.Id == Pinpoint.Id);
      if (selectedPinpoint != null)
      {
        selectedPinpoint.Location = new Location(mapPoint);
        Pinpoint = selectedPinpoint;
      }
    }
  }
}
