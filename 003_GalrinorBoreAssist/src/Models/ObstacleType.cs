/*
 * Maps obstacle shape names to one shared instance per shape, and turns unknown or null names into
 * the rectangle shape.
 */
using System.Collections.Generic;

namespace Galrinor.BoreAssist.Models
{
  public class ObstacleType
  {
    private readonly string _name;
    public string Name => _name;

    public static ObstacleType Rectangle = new ObstacleType("Rectangle");
    public static ObstacleType Circle = new ObstacleType("Circle");

    /// <summary>
    /// This dictionary is declared after the shape fields because static fields initialize in text
    /// order; declared earlier, it would store nulls.
    /// </summary>
    private static IDictionary<string, ObstacleType> _types =
      new Dictionary<string, ObstacleType>()
      {
        {"Rectangle", Rectangle},
        {"Circle", Circle},
        
      };

    private ObstacleType(string name)
    {
      _name = name;
    }

    public static ObstacleType ByName(string name)
    {
      if (name == null || !_types.ContainsKey(name))
      {
        return Rectangle;
      }

      return _types[name];
    }
  }
}
