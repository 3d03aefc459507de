using System.Collections.Generic;
using Opts = DORROVAN.DBTOpts;

namespace DORROVAN
{
    /// <summary>
    /// A candidate set of DBT options together with the resulting design and bore plan.
    /// </summary>
    public struct DBTOptCand
    {
        private readonly Opts opts;
        // Constructor
        public DBTOptCand(IReadOnlyList<DBTTarg> targs, Opts opts)
        {
            this.opts = opts;
            // The design and the bore plan are built at once. Invalid targets or options throw
            // here, so no candidate exists for them.
            Design = new DBTDesign(targs, opts);
            PlanBore = new BorePlan(Design.Geom());
        }

        public Opts Opts => this.opts;
        public DBTDesign Design;
        public BorePlan PlanBore;
    }
}
