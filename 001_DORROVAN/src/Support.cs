/*
 * Enumerations for angle choice, bore parts, design kinds, segment shapes, tangent and biarc
 * rules, circle direction, and box faces.
 */
namespace DORROVAN
  {
  public enum AngType
    {
    Pitch,
    Azi
    }

  public enum BorePart
    {
    Rod,
    Prod
    }

  public enum DBTAngType
    {
    Spec,
    LinkNext,
    LinkPrev,
    Unspec
    }

  public enum DBTBiarcRule
    {
    Orig,
    EqualRadius
    }

  public enum DBTInTanRule
    {
    Orig,
    Circ
    }

  public enum DBTOutTanRule
    {
    Orig,
    Circ
    }

  public enum DesignType
    {
    DBS,
    DBT
    }

  public enum DirCirc
    {
    CCW,
    CW
    }

  internal enum Rect3Side
    {
    /// <summary>
    /// The order matters: Rect3.Clear keeps the earlier face when face distances tie.
    /// </summary>
    Left,
    Right,
    Btm,
    Top,
    Far,
    Near
    }
  }
