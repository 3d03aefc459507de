using System;
using System.Linq;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView
{
  /// <summary>
  ///   Static class used to convert Esri Graphics back into worksite models for use in Bore Assist views.
  /// </summary>
  public static class AerialViewGraphicConverter
  {
    /// <summary>
    ///   Converts a graphic into an <see cref="IAerialSelectable" /> model which can be used to select items in the aerial
    ///   view.
    /// </summary>
    public static IAerialSelectable ConvertToAerialSelectable(Worksite worksite, Graphic graphic)
    {
      // Only graphics carrying both an Id and a Name attribute are looked up. Any other graphic
      // yields null.
      if (graphic.Attributes.ContainsKey("Id") && graphic.Attributes.ContainsKey("Name"))
      {
        // Ids are compared as strings. Collections are searched in a fixed order and the first
        // match wins, so an Id shared by an annotation and a later kind resolves to the
        // annotation.
        Annotation annotation = worksite.Annotations.FirstOrDefault(a => a.Id.ToString().Equals(graphic.Attributes["Id"]));
        if (annotation != null) return new AerialAnnotation(annotation, worksite);

        Pinpoint pinpoint = worksite.Pinpoints.FirstOrDefault(p => p.Id.ToString().Equals(graphic.Attributes["Id"]));
        if (pinpoint != null) return new AerialPinpoint(pinpoint, worksite);

        // Only targets of the selected bore are searched. With no selected bore, target stays null
        // and the search moves on.
        TargetPoint target = worksite.SelectedBore?.TargetPoints.FirstOrDefault(t => t.Id.ToString().Equals(graphic.Attributes["Id"]));
        if (target != null) return new AerialTarget(target, worksite);

        IObstacle obstacle = worksite.Obstacles.FirstOrDefault(o => o.Id.ToString().Equals(graphic.Attributes["Id"]));
        if (obstacle != null) return new AerialObstacle(obstacle, worksite);

        Utility utility = worksite.Utilities.FirstOrDefault(u => u.Id.ToString().Equals(graphic.Attributes["Id"]));
        if (utility != null)
        {
          // A VertexId attribute means a single vertex was clicked rather than the whole line. If
          // that vertex is not found, the search continues with tie-downs instead of returning the
          // utility.
          if (graphic.Attributes.ContainsKey("VertexId"))
          {
            UtilityDataPoint point = utility.Points.FirstOrDefault(p => p.Id.Equals(graphic.Attributes["VertexId"]));
            if (point != null) return new AerialUtilityPoint(point, worksite);
          }
          else return new AerialUtility(utility, worksite);
        }

        TieDown tieDown = worksite.TieDowns.FirstOrDefault(t => t.Id.Equals(graphic.Attributes["Id"]));
        if (tieDown != null)
        {
          if (graphic.Attributes.ContainsKey("VertexId"))
          {
            TieDownPoint point = null;
            // A tie-down has only two vertices, so the VertexId is checked against the start and
            // then the end location.
            if (tieDown.StartLocation.Id.Equals(graphic.Attributes["VertexId"])) point = tieDown.StartLocation;
            else if (tieDown.EndLocation.Id.Equals(graphic.Attributes["VertexId"])) point = tieDown.EndLocation;
            if (point != null) return new AerialTieDownPoint(point, tieDown, worksite);
          }
          else return new AerialTieDown(tieDown, worksite);
        }
      }
      // Null means the graphic matched no worksite item, and callers must handle it.
      return null;
    }

    /// <summary>
    ///   Converts a graphic into an <see cref="IAerialMovable" /> model which can be used to move items around in the aerial
    ///   view.
    /// </summary>
    public static IAerialMovable ConvertToAerialMovable(Worksite worksite, Graphic graphic)
    {
      // Vertex graphics are never movable as a whole item. Only utilities and tie-downs can be
      // returned here.
      if (!graphic.Attributes.ContainsKey("Id") || graphic.Attributes.ContainsKey("VertexId")) return null;

      Utility utility = worksite.Utilities.FirstOrDefault(a => a.Id.Equals(graphic.Attributes["Id"]));
      if (utility != null) return new AerialUtility(utility, worksite);
      TieDown tieDown = worksite.TieDowns.FirstOrDefault(t => t.Id.Equals(graphic.Attributes["Id"]));
      if (tieDown != null) return new AerialTieDown(tieDown, worksite);
      return null;
    }

    /// <summary>
    ///   Converts a graphic into an <see cref="IAerialScalable" /> model which can be used to scale items in the aerial
    ///   view.
    /// </summary>
    public static IAerialScalable ConvertToAerialScalable(Worksite worksite, Graphic handleGraphic)
    {
      if (!handleGraphic.Attributes.ContainsKey("Id") || !handleGraphic.Attributes.ContainsKey("Bearing")) return null;
      // double.Parse uses the current culture and throws if the Bearing text is not numeric.
      AerialScaleHandle model = new AerialScaleHandle(worksite.Obstacles.FirstOrDefault(o => o.Id == handleGraphic.Attributes["Id"].ToString()), double.Parse(handleGraphic.Attributes["Bearing"].ToString()));
      // A handle whose Id matches no obstacle yields null rather than a model without an obstacle.
      return model.Obstacle == null ? null : model;
    }
  }
}
