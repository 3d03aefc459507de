/*
 * Shows or hides a short text message over the map.
 */
namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  public interface IToastDisplay
  {
    void HideToast();

    void ShowToast(string text);
  }
}
