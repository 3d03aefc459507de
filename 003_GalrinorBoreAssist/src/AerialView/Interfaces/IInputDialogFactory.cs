using System;
using System.Collections.Generic;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.AerialView.Models;

namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  /// <summary>
  /// Opens input dialogs and reports the result through the given save and cancel handlers.
  /// </summary>
  public interface IInputDialogFactory
  {
    /// <summary>
    /// Holder for the view model that shows the dialog for adding a new target point
    /// </summary>
    /// <param name="mapPoint"></param>
    /// <param name="SaveEvent"></param>
    /// <param name="CancelEvent"></param>
    void ShowTargetInputDialog(MapPoint mapPoint,
                               EventHandler<SavedEventArgs> SaveEvent,
                               EventHandler<EventArgs> CancelEvent);

    /// <summary>
    /// Holder for the view model that shows the dialog for adding a new utility
    /// </summary>
    /// <param name="InProgressUtilityPoints"></param>
    /// <param name="SaveEvent"></param>
    void ShowUtilityInputDialog(List<MapPoint> InProgressUtilityPoints, EventHandler<SavedEventArgs> SaveEvent);

    /// <summary>
    /// Holder for the view model that shows the dialog for editing the selected item
    /// </summary>
    /// <param name="selectedGraphic"></param>
    /// <param name="SaveEvent"></param>
    void ShowEditDialog(IAerialSelectable selectedGraphic, EventHandler<SavedEventArgs> SaveEvent);

    /// <summary>
    /// Creates the View Model for the Metadata Input Dialog which can be an Annotation, Obstacle, Pinpoint, or Tie Down.
    /// </summary>
    /// <param name="locations"></param>
    /// <param name="metadataType"></param>
    /// <param name="SaveEvent"></param>
    void ShowMetadataInputDialog(List<MapPoint> locations, WorksiteMetadataType metadataType, EventHandler<SavedEventArgs> SaveEvent, EventHandler<EventArgs> CancelEvent);
  }
}
