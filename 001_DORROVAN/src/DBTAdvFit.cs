using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace DORROVAN
{

    // Candidate for the DBT advisor

    internal class DBTAdvCand : IComparable
    {

        // Constructor

        public DBTAdvCand
        (
            DBTAdvData data,
            IReadOnlyList<DBTTarg> targs,
            DBTOpts optsDBT
        )
        {

            // Set important data

            Targs = ImmutableList.ToImmutableList(targs);
            // The design is built from the caller's list, while Targs holds an immutable copy for
            // later mutation.
            OptsDBT = optsDBT;

            // Compute the design

            DBTDesign design = new DBTDesign(targs, optsDBT);
            GeomBore = design.Geom();

            // Make plan view

            PlanBore = new BorePlan(GeomBore);

            // Compute fitness

            Fit = data.Fit(targs, GeomBore, PlanBore);
        }

        // Model targets

        public ImmutableList<DBTTarg> Targs { get; }

        // Options for the design

        public DBTOpts OptsDBT { get; }

        // Resulting geometry of 3D design

        public BoreGeom GeomBore { get; }

        // Plan view of the design

        public BorePlan PlanBore { get; }

        // Fitness of this candidate

        public DBTAdvFit Fit { get; }

        // Comparison, as required by IComparable
        // Lower fitness is smaller

        public int CompareTo
        (
            Object other
        )
        {

            // Validate

            if (other == null)
            {
                // Any candidate ranks above null.
                return 1;
            }

            DBTAdvCand candOther = other as DBTAdvCand;
            if (candOther == null)
            {
                throw new DORROVANException(
                    "DBTAdvCand.CompareTo: Invalid type");
            }

            // NaN fitness has no order and would break sorting, so it is rejected here.
            if (Double.IsNaN(Fit.Ttl) || Double.IsNaN(candOther.Fit.Ttl))
            {
                throw new DORROVANException(
                    "DBTAdvCand.CompareTo: Invalid fitness");
            }

            // Compare fit values

            if (Fit.Ttl < candOther.Fit.Ttl)
            {
                return -1;
            }

            if (Fit.Ttl > candOther.Fit.Ttl)
            {
                return 1;
            }

            return 0;
        }
    }

    // Results of the data fitting operation; all members except
    // Ttl and the weighted members are the unweighted contributions
    // to the fitness function

    public struct DBTAdvFit
    {

        // Constructor

        public DBTAdvFit
        (
            DBTAdvOpts opts,
            double bendMin,
            double bendPref,
            double pitchEntry,
            double avoid,
            double cover,
            double simPos,
            double simTan,
            double ctTarg
        )
        {
            this.BendPref = bendPref;
            this.BendPrefWgt = bendPref * opts.WgtFitBendPref;

            this.BendMin = bendMin;
            this.BendMinWgt = bendMin * opts.WgtFitBendMin;

            this.PitchEntry = pitchEntry;
            this.PitchEntryWgt = pitchEntry * opts.WgtFitPitchEntry;

            this.Avoid = avoid;
            this.AvoidWgt = avoid * opts.WgtFitAvoid;

            this.Cover = cover;
            this.CoverWgt = cover * opts.WgtFitCover;

            this.SimPos = simPos;
            this.SimPosWgt = simPos * opts.WgtFitSimPos;

            this.SimTan = simTan;
            this.SimTanWgt = simTan * opts.WgtFitSimTan;

            this.CtTarg = ctTarg;
            this.CtTargWgt = ctTarg * opts.WgtFitCtTarg;

            // Ttl is the sum of the weighted terms; a term whose weight is zero adds nothing.
            this.Ttl = PitchEntryWgt + BendPrefWgt + BendMinWgt + AvoidWgt + CoverWgt +
                SimPosWgt + SimTanWgt + CtTargWgt;
        }

        // Pitch of the borehole at the entrance

        public double PitchEntry { get; }
        public double PitchEntryWgt { get; }

        // Minimum bend rating

        public double BendMin { get; }
        public double BendMinWgt { get; }

        // Preferred bend rating

        public double BendPref { get; }
        public double BendPrefWgt { get; }

        // Net avoidance

        public double Avoid { get; }
        public double AvoidWgt { get; }

        // Net coverage

        public double Cover { get; }
        public double CoverWgt { get; }

        // Similarity of position to argument path

        public double SimPos { get; }
        public double SimPosWgt { get; }

        // Similarity of tangent to argument path

        public double SimTan { get; }
        public double SimTanWgt { get; }

        // Number of targets

        public double CtTarg { get; }
        public double CtTargWgt { get; }

        // Total fitness

        public double Ttl { get; }
    }
}
