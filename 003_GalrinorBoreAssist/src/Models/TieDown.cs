/*
 * Measures and edits the line between two tie-down points. Distance reads the span through a
 * CoordinateService held for the object's lifetime, and SetDistance fills in or moves a point so
 * the span matches the request.
 */
using System;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.Models
{
    public class TieDown
    {
        private readonly CoordinateService _coordinateService;

        /// <summary>
        /// Gets or sets three word phrase to indentify the <see cref="TieDown"/>
        /// </summary>
        public string Title { get; set; }

        public string Id { get; }

        public TieDownPoint StartLocation { get; set; }

        public string StartNotes { get; set; }

        public TieDownPoint EndLocation { get; set; }

        public string EndNotes { get; set; }

        public double Distance
        {
            get
            {
                // If either end is missing the result is 0, not an error.
                if (EndLocation == null || StartLocation == null)
                {
                    return 0;
                }

                return _coordinateService.GetDistanceBetweenPoints(StartLocation, EndLocation);
            }
        }

        public TieDown()
        {
            this._coordinateService = new CoordinateService();
            Id = Guid.NewGuid().ToString();
        }

        public bool SetDistance(double newDistance)
        {
            // With neither end set there is nothing to anchor to, so it returns false and changes
            // nothing.
            if (StartLocation == null && EndLocation == null)
            {
                return false;
            }

            if (StartLocation == null)
            {
                // When only the end is known, the new start is placed due west of it, so the line
                // runs west to east.
                StartLocation = new TieDownPoint(_coordinateService.GetLocationStraightWestFromLocation(EndLocation, newDistance));
            }
            else if (EndLocation == null)
            {
                // When only the start is known, the new end is placed due east of it.
                EndLocation = new TieDownPoint(_coordinateService.GetLocationStraightEastFromLocation(StartLocation, newDistance));
            }
            else
            {
                // With both ends set, the start and the current bearing are kept and only the end
                // moves; the new TieDownPoint brings a new Id.
                double bearing = _coordinateService.GetBearingBetweenPoints(StartLocation, EndLocation);
                EndLocation = new TieDownPoint(_coordinateService.GetLocationAlongBearing(StartLocation, newDistance, bearing));
            }

            return true;
        }
    }
}
