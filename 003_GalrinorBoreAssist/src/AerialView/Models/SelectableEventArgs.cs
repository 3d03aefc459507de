/*
 * Event data that pairs a selected aerial item with its map graphic.
 */
using System;
using Esri.ArcGISRuntime.UI;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class SelectableEventArgs : EventArgs
  {
    public IAerialSelectable AerialSelectable;
    public Graphic SelectedGraphic;
  }
}
