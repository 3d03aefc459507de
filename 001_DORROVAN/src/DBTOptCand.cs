using System.Collections.Generic;

namespace DORROVAN
{
    /// <summary>
    /// A candidate set of DBT options together with the resulting design and bore plan.
    /// </summary>
    public struct DBTOptCand
    {
        private readonly DBTOpts opts;
        public DBTOptCand(IReadOnlyList<DBTTarg> targs, DBTOpts opts)
        {
            this.opts = opts;
            // The design and the bore plan are built at once. Invalid targets or options throw
            // here, so no candidate exists for them.
            Design = new DBTDesign(targs, opts);
            PlanBore = new BorePlan(Design.Geom());
        }

        public DBTOpts Opts => this.opts;
        public DBTDesign Design;
        public BorePlan PlanBore;
    }
}
