namespace DORROVAN
{
    // Parameters of advisor for dynamic borehole trajectory designer

    public struct DBTAdvOpts
    {

        // Make default options

        public static DBTAdvOpts MakeDef()
        {
            // By default the bend-pref weight is zero and position similarity is weighted five
            // times the other terms.
            return new DBTAdvOpts(
                1000,   // Generations
                20,     // Candidates per generation
                false,  // Change DBT options
                false,  // Change position of entry target
                true,   // Change angles of entry target
                false,  // Change position of exit target
                false,  // Change z coordinate
                true,   // Allow deleting target
                true,   // Allow inserting target
                1.0,    // Wgt for bend-min fit
                0.0,    // Wgt for bend-pref fit
                1.0,    // Wgt for pitch-entry fit
                1.0,    // Wgt for avoid fit
                1.0,    // Wgt for cover fit
                5.0,    // Wgt for similarity of position to argument fit
                1.0,    // Wgt for similarity of tangent to argument fit
                1.0     // Wgt for target count fit
            );
        }

        // Constructor

        public DBTAdvOpts
        (
            int ctGen,
            int ctCandPerGen,
            bool allowChgOptsDBT,
            bool allowChgPosEntry,
            bool allowChgAngEntry,
            bool allowChgPosExit,
            bool allowChgZ,
            bool allowDelTarg,
            bool allowInsTarg,
            double wgtFitBendMin = 1.0,
            double wgtFitBendPref = 0.0,
            double wgtFitPitchEntry = 1.0,
            double wgtFitAvoid = 1.0,
            double wgtFitCover = 1.0,
            double wgtFitSimPos = 5.0,
            double wgtFitSimTan = 1.0,
            double wgtFitCtTarg = 1.0
        )
        {
            // These values are stored as given; the advisor needs CtCandPerGen of at least 2 for
            // crossover and a minimum of 1 to seed the pool.
            this.CtGen = ctGen;
            this.CtCandPerGen = ctCandPerGen;

            this.AllowChgOptsDBT = allowChgOptsDBT;
            this.AllowChgPosEntry = allowChgPosEntry;
            this.AllowChgAngEntry = allowChgAngEntry;
            this.AllowChgPosExit = allowChgPosExit;
            this.AllowChgZ = allowChgZ;
            this.AllowDelTarg = allowDelTarg;
            this.AllowInsTarg = allowInsTarg;

            // Weights are stored as given; their signs decide whether a term raises or lowers Ttl.
            WgtFitPitchEntry = wgtFitPitchEntry;
            this.WgtFitBendMin = wgtFitBendMin;
            WgtFitBendPref = wgtFitBendPref;
            WgtFitAvoid = wgtFitAvoid;
            WgtFitCover = wgtFitCover;
            WgtFitSimPos = wgtFitSimPos;
            WgtFitSimTan = wgtFitSimTan;
            WgtFitCtTarg = wgtFitCtTarg;
        }

        // Number of generations; higher numbers improve quality
        // of answer but require more computing time

        public int CtGen { get; }

        // How many candidates the pool holds in each generation;
        // higher numbers improve answer quality but require more
        // compute time

        public int CtCandPerGen { get; }

        // True to allow changing options for connecting tangents
        // and biarcs

        public bool AllowChgOptsDBT { get; }

        // True to allow changing the position of the first target

        public bool AllowChgPosEntry { get; }

        // True to allow changing the angles of the first target

        public bool AllowChgAngEntry { get; }

        // True to allow changing the position of the last target

        public bool AllowChgPosExit { get; }

        // True to allow changing z coordinates and azimuths

        public bool AllowChgZ { get; }

        // True to allow deleting targets; the first and last
        // can't be deleted

        public bool AllowDelTarg { get; }

        // True to allow inserting targets

        public bool AllowInsTarg { get; }

        // Weight for fitness of pitch angle of borehole at entry target

        public double WgtFitPitchEntry { get; }

        // Weight for fitness of minimum bend rating

        public double WgtFitBendMin { get; }

        // Weight for fitness of preferred bend rating

        public double WgtFitBendPref { get; }

        // Weight for fitness of avoidance

        public double WgtFitAvoid { get; }

        // Weight for fitness of coverage

        public double WgtFitCover { get; }

        // Weight for fitness based on similarity of position to argument path

        public double WgtFitSimPos { get; }

        // Weight for fitness based on similarity of tangent to argument path

        public double WgtFitSimTan { get; }

        // Weight for fitness based on number of targets

        public double WgtFitCtTarg { get; }

        // Sum of weights

        public double WgtFitTtl
        {
            // The unweighted sum of all eight weights, including any that are zero.
            get
            {
                return WgtFitPitchEntry + WgtFitBendPref + WgtFitBendMin + WgtFitAvoid
                    + WgtFitCover + WgtFitSimPos + WgtFitSimTan + WgtFitCtTarg;
            }
        }
    }
}
