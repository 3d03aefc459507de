/*
 * A line segment given by its start and end 3D points.
 */
namespace Galrinor.BoreAssist.Models
{
  public interface IPoint3DLine
  {
    Point3D Start();

    Point3D End();
  }
}
