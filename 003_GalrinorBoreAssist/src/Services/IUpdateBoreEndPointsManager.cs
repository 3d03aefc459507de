/*
 * Moves the start point or end point of a worksite's bore to a new geographic location.
 */
using System.Diagnostics.CodeAnalysis;
using Esri.ArcGISRuntime.UI;
using MoreLinq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
  public interface IUpdateBoreEndPointsManager
  {
    void UpdateStartPoint(Worksite worksite, Location newStartLocation);

    void UpdateEndPoint(Worksite worksite, Location newEndPointLocation);
  }
}
