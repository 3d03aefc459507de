/*
 * Event data that carries the object a dialog saved, without a specific type.
 */
using System;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class SavedEventArgs : EventArgs
  {
    public object SavedObject;
  }
}
