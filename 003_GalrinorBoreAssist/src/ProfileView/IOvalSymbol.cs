/*
 * A symbol drawn as a sequence of oval shapes.
 */
using System.Collections.Generic;

namespace Galrinor.BoreAssist.ProfileView
{
  public interface IOvalSymbol
  {
    IEnumerable<OvalData> Shapes();
  }
}
