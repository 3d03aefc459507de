/*
 * Builds machine options from a JSON string rather than from a file path.
 */
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Repository
{
  public interface IDrillingEquipmentRepository
  {
    MachineOptions Load(string json);
  }
}
