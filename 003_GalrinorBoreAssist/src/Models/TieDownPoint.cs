/*
 * A Location that also carries a string Guid id; both constructors create a new id, so copying
 * from another point never keeps its id.
 */
using System;

namespace Galrinor.BoreAssist.Models
{
    public class TieDownPoint : Location
    {
        public string Id { get; }

        public TieDownPoint()
            :base()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        public TieDownPoint(Location location)
        {
            Latitude = location.Latitude;
            Longitude = location.Longitude;
            Id = Guid.NewGuid().ToString();
        }
    }
}
