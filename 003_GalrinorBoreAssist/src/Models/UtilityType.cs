/*
 * Defines a fixed set of utility kinds, each a shared instance holding a display name and a
 * pothole intersection id. Lookups accept either form and fall back to Unknown, and equality and
 * hashing use only the name.
 */
using System.Collections.Generic;

namespace Galrinor.BoreAssist.Models
{
  public class UtilityType
  {
    private readonly string _name;

    /// <summary>
    /// This is always the id given to the constructor, never one of the aliases from the pothole
    /// table.
    /// </summary>
    public string PotholeIntersectionId { get; }

    public static UtilityType Gas = new UtilityType("Gas", "drawtype_gas");
    public static UtilityType Water = new UtilityType("Water", "drawtype_water");
    public static UtilityType Electric = new UtilityType("Electric", "drawtype_elec");
    public static UtilityType Fiber = new UtilityType("Fiber", "drawtype_fiber");
    public static UtilityType Phone = new UtilityType("Phone", "drawtype_phone");
    public static UtilityType Sewer = new UtilityType("Sewer", "drawtype_sewer");
    public static UtilityType Cable = new UtilityType("Cable", "drawtype_catv");
    public static UtilityType Generic = new UtilityType("Generic", "drawtype_generic");
    public static UtilityType Unknown = new UtilityType("Unknown", "drawtype_unknown");
    
    /// <summary>
    /// The instances are declared above this dictionary because static fields initialize in text
    /// order.
    /// </summary>
    private static IDictionary<string, UtilityType> _types =
      new Dictionary<string, UtilityType>()
      {
        {"Gas", Gas},
        {"Water", Water},
        {"Electric", Electric},
        {"Fiber", Fiber},
        {"Phone", Phone},
        {"Sewer", Sewer},
        {"Cable", Cable},
        {"Generic", Generic},
        {"Unknown", Unknown},
      };

    /// <summary>
    /// This table holds aliases beyond the ids the instances carry: both "drawtype_electric" and
    /// "drawtype_elec" give Electric, and both "drawtype_cable" and "drawtype_catv" give Cable.
    /// </summary>
    private static IDictionary<string, UtilityType> _typesByPotholeId =
      new Dictionary<string, UtilityType>()
      {
        {"drawtype_gas", Gas},
        {"drawtype_water", Water},
        {"drawtype_electric", Electric },
        {"drawtype_elec", Electric},
        {"drawtype_fiber", Fiber},
        {"drawtype_phone", Phone},
        {"drawtype_sewer", Sewer},
        {"drawtype_cable", Cable},
        {"drawtype_catv", Cable},
        {"drawtype_generic", Generic},
        {"drawtype_unknown", Unknown},
      };

    private UtilityType(string name, string potholeIntersectionId)
    {
      _name = name;
      PotholeIntersectionId = potholeIntersectionId;
    }

    /// <summary>
    /// Tries the name table first, then the pothole id table, so ByName("drawtype_catv") returns
    /// Cable. Matching is case-sensitive, so "gas" returns Unknown, and a null name makes
    /// ContainsKey throw ArgumentNullException.
    /// </summary>
    public static UtilityType ByName(string name)
    {
      if (!_types.ContainsKey(name))
      {
        return ByPotholeIntersectionId(name);
      }

      return _types[name];
    }

    public static UtilityType ByPotholeIntersectionId(string potholeIntersectionId)
    {
      if (!_typesByPotholeId.ContainsKey(potholeIntersectionId))
      {
        return Unknown;
      }

      return _typesByPotholeId[potholeIntersectionId];
    }

    public override string ToString()
    {
      return _name;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as UtilityType);
    }

    /// <summary>
    /// The comparison uses the name only, so PotholeIntersectionId never affects equality.
    /// </summary>
    protected bool Equals(UtilityType other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }

      return string.Equals(_name, other._name);
    }

    public override int GetHashCode()
    {
      return _name?.GetHashCode() ?? 0;
    }
  }
}
