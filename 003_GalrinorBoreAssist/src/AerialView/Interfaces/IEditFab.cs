/*
 * Extends the floating wheel with edit actions. Delete, edit, rotate and scale handlers receive
 * SelectableEventArgs, which pair the chosen IAerialSelectable with its map graphic, and
 * ShowEditWheel opens the wheel for one graphic.
 */
using System;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView.Models;

namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  public interface IEditFab : IFabWheel
  {
    bool EventsPopulated { get; }

    void AddOnSelectedDelete(EventHandler<SelectableEventArgs> eventHandler);

    void AddOnSelectedEdit(EventHandler<SelectableEventArgs> eventHandler);

    void AddOnSelectedRotate(EventHandler<SelectableEventArgs> eventHandler);

    void AddOnSelectedScale(EventHandler<SelectableEventArgs> eventHandler);

    void ShowEditWheel(Graphic graphic, IAerialSelectable selectable);
  }
}
