/*
 * Loads a worksite from a named file and saves a worksite to a given path. These are the same two
 * operations that IWorksiteRepository declares.
 */
using Newtonsoft.Json;
using UnitsNet;
using UnitsNet.Units;
using Galrinor.BoreAssist.Enums;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository;
using Galrinor.BoreAssist.Services;

// ReSharper disable InconsistentNaming

namespace Galrinor.BoreAssist.Repository
{
  public interface IBorePathRepository
  {
    Worksite LoadToWorksite(string filename);

    void Save(string filePath, Worksite worksite);
  }
}
