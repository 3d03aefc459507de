/*
 * Wraps one end point of a tie down. Update moves only that point, while Remove takes the whole
 * parent tie down out of the worksite.
 */
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class AerialTieDownPoint : IAerialSelectable
  {
    public readonly TieDownPoint TieDownPoint;
    public readonly TieDown TieDown;

    private readonly Worksite _worksite;

    public AerialTieDownPoint(TieDownPoint tieDownPoint,
                              TieDown tieDown,
                              Worksite worksite)
    {
      TieDownPoint = tieDownPoint;
      TieDown = tieDown;
      _worksite = worksite;
    }

    public void Remove()
    {
      // Removing either end deletes the tie down itself, not just this point.
      _worksite.TieDowns.Remove(TieDown);
    }

    public void Update(MapPoint mapPoint)
    {
      TieDownPoint.MoveTo(new Galrinor.BoreAssist.Models.Location(mapPoint));
    }
  }
}
