using System;

namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  public interface IUtilityFabWheel : IFabWheel
  {
    /// <summary>
    /// Adds an event handler for the completion of the utility build
    /// </summary>
    /// <param name="eventHandler"></param>
    void OnCompleted(EventHandler<EventArgs> eventHandler);

    /// <summary>
    /// Adds a handler for cancelling the utility build.
    /// </summary>
    void OnCanceled(EventHandler<EventArgs> eventHandler);

    /// <summary>
    /// Controls whether the wheel offers the complete command.
    /// </summary>
    bool ShowCompleteIcon { get; set; }
  }
}
