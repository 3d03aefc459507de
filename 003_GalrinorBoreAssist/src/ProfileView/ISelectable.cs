/*
 * A profile view item with a flag that can be set to mark it selected.
 */
namespace Galrinor.BoreAssist.ProfileView
{
  public interface ISelectable
  {
    bool IsSelected { get; set; }
  }
}
