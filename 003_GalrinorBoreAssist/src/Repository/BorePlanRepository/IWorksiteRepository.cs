/*
 * Saves a worksite to a file path and loads a worksite back from one.
 */
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Repository.BorePlanRepository
{
  public interface IWorksiteRepository 
  {
    void Save(string filepath, Worksite worksite);

    Worksite Load(string filePath);
  }
}
