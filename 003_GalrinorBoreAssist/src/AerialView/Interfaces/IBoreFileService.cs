/*
 * Writes a worksite out to a file asynchronously and yields a string when done.
 */
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.Enums;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  public interface IBoreFileService
  {
    Task<string> WriteWorksiteToFile(Worksite worksite);
  }
}
