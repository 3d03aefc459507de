/*
 * Three user tiers with underlying values Base 0, Silver 1 and Gold 2.
 */
namespace Galrinor.BoreAssist.Enums
{
  public enum UserTier
  {
    Base,
    Silver,
    Gold
  }
}
