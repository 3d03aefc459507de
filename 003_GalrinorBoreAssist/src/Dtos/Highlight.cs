/*
 * Marks how a drawn item is emphasised: none, overbend or collision.
 */
using UnitsNet;
using UnitsNet.Units;
using Galrinor.BoreAssist.Enums;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Dtos
{
    public enum Highlight
    {
        None,
        Overbend,
        Collision
    }
}
