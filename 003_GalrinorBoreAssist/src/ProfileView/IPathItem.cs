/*
 * A drawable item: one Skia path plus the paints used to draw it.
 */
using SkiaSharp;
using System.Collections.Generic;

namespace Galrinor.BoreAssist.ProfileView
{
  public interface IPathItem
  {
    SKPath Path();

    IEnumerable<SKPaint> Paints();
  }
}
