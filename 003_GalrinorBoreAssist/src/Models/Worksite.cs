/*
 * Holds one worksite: project details, its bore paths, and the obstacles, utilities, annotations,
 * pinpoints and tie-downs around them. Bore paths change only through Add and are read through a
 * read-only view. SelectedBore falls back to the first bore path when none has been chosen.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galrinor.BoreAssist.Models
{
    public class Worksite
    {
        private BorePath _selectedBore;
        public string ProjectId { get; set; }
        public string ProjectTitle { get; set; }
        public string ProjectCustomer { get; set; }
        public string ProjectLocation { get; set; }
        private List<BorePath> _borePaths { get; set; }
        /// <summary>
        /// AsReadOnly wraps the same list, so later Add calls also show up in views that were
        /// handed out earlier.
        /// </summary>
        public IReadOnlyCollection<BorePath> BorePaths { get { return _borePaths.AsReadOnly(); } }
        public BorePath SelectedBore
        {
            get
            {
                // Null means no explicit choice, so setting SelectedBore back to null restores the
                // first-path fallback, and an empty worksite yields null.
                if (_selectedBore == null)
                {
                    if (BorePaths.Any())
                        return BorePaths.First();

                    else
                        return null;
                }
                else
                    return _selectedBore;

            }
            set
            {
                _selectedBore = value;
            }
        }
        public List<IObstacle> Obstacles { get; set; }
        public List<Utility> Utilities { get; set; }
        public List<Annotation> Annotations { get; set; } = new List<Annotation>();
        public List<Pinpoint> Pinpoints { get; set; } = new List<Pinpoint>();
        public List<TieDown> TieDowns { get; set; } = new List<TieDown>();

        public Worksite(List<BorePath> borePaths)
        {
            // The list passed in is kept rather than copied, so later changes the caller makes to
            // it appear here too.
            _borePaths = borePaths;
            Utilities = new List<Utility>();
            Obstacles = new List<IObstacle>();
        }
        public Worksite() : this(new List<BorePath>()) { }

        public void Add(BorePath borePath) { _borePaths.Add(borePath); }
        public void Add(List<BorePath> borePaths) { borePaths.ForEach(Add); }

    }
}
