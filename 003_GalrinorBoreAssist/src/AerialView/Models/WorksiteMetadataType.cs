/*
 * A closed set of four metadata kinds. Each carries the toast prompt shown while the user chooses
 * its location.
 */
namespace Galrinor.BoreAssist.AerialView.Models
{
  public class WorksiteMetadataType
  {

    public static readonly WorksiteMetadataType Annotation = new WorksiteMetadataType("Choose location to add annotation.");
    public static readonly WorksiteMetadataType Obstacle = new WorksiteMetadataType("Choose location to add obstacle.");
    public static readonly WorksiteMetadataType Pinpoint = new WorksiteMetadataType("Choose location to add pinpoint.");
    public static readonly WorksiteMetadataType TieDown = new WorksiteMetadataType("Choose location to add tie down.");
    public string ToastMessage { get; }

    /// <summary>
    /// Because the constructor is private, these four are the only instances, so callers can
    /// compare values by reference.
    /// </summary>
    private WorksiteMetadataType(string toastMessage)
    {
      this.ToastMessage = toastMessage;
    }
  }
}
