/*
 * Builds a read-only list of display wrappers, one for each topography point of the worksite's
 * selected bore, in the bore's own order. All three inputs are checked first and throw
 * ArgumentNullException if null, and a bore with no points gives an empty list.
 */
using BorePlannerLite.Models;
using BorePlannerLite.Services;
using System;
using System.Collections.Generic;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.ViewModels
{
    public class TopographyTableViewModel
    {
        public List<TopographyPointForDisplay> TopographyPoints { get; private set; }

        public TopographyTableViewModel(Worksite worksite, IRigSettingsService rigSettingsService)
        {
            if (worksite == null)
            {
                throw new ArgumentNullException(nameof(worksite));
            }
            if (worksite.SelectedBore == null)
            {
                throw new ArgumentNullException(nameof(worksite.SelectedBore));
            }
            if (rigSettingsService == null)
            {
                throw new ArgumentNullException(nameof(rigSettingsService));
            }


            TopographyPoints = new List<TopographyPointForDisplay>();

            foreach (var tp in worksite.SelectedBore.TopographyPoints)
            {
                // Each point gets its own BoreLineDistance and UnitsService, and the rig
                // configuration is fetched again for every point.
                TopographyPoints.Add(new TopographyPointForDisplay(tp, new BoreLineDistance(worksite.SelectedBore), new UnitsService(rigSettingsService.GetRigConfiguration())));
            }
        }
    }
}
