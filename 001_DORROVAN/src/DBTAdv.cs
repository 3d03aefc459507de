using System;
using System.Collections.Generic;

namespace DORROVAN
{

    // Advisor for the DBT designer

    internal class DBTAdv
    {

        // Types of productions

        private enum ProdType
        {

            // Mutation

            Mut,

            // Crossover

            Cross
        }

        // Types of candidate mutations

        private enum CandMutType
        {

            // Change options for connecting tangents and biarcs

            MutOpt,

            // Alter a target

            MutTarg,

            // Remove a target (not the first or last!)

            DelTarg,

            // Insert a target (not first or last!)

            InsTarg
        }

        // Types of mutations involving options

        private enum OptMutType
        {

            // Change tangent exit rule of entry curve

            Entr,

            // Change tangent exit rule of exit curve

            Exit,

            // Change tangent entry rule

            In,

            // Change rule for choosing between biarc solutions

            Biarc
        }

        // Types of mutations involving targets

        private enum TargMutType
        {

            // Change position X

            PosX,

            // Change position Y

            PosY,

            // Change position Z
            // NA if AllowChgZ false

            PosZ,

            // Change borehole pitch

            Pitch,

            // Change borehole azimuth
            // NA if AllowChgZ false

            Azi
        }

        // Execute the evolution

        public static DBTAdvCand Exec
        (
            DBTAdvData data
        )
        {

            // Validate

            if (data == null)
            {
                throw new DORROVANException("DBTAdv.Exec: Advisor data not set");
            }

            // Make the main object to allow private computations

            DBTAdv main = new DBTAdv(data);

            // Return the answer

            return main.CandBest;
        }

        // Random number generator

        private readonly Random Rand = new Random(0);

        // Pool of selected candidates; where evolution takes place

        private List<DBTAdvCand> Cands = new List<DBTAdvCand>();

        // Number of enumerated values for productions

        private readonly int CtProd = DORROVANUtil.CtEnum(typeof(DBTAdv.ProdType));

        // Number of enumerated values for mutation of candidate

        private readonly int CtMutCand = DORROVANUtil.CtEnum(typeof(DBTAdv.CandMutType));

        // Number of enumerated values for tangent out rules

        private readonly int CtRuleTanOut =
            DORROVANUtil.CtEnum(typeof(DBTOutTanRule));

        // Number of enumerated values for tangent in rules

        private readonly int CtRuleTanIn = DORROVANUtil.CtEnum(typeof(DBTInTanRule));

        // Number of enumerated values for biarc rules

        private readonly int CtRuleBiarc = DORROVANUtil.CtEnum(typeof(DBTBiarcRule));

        // Number of enumerated values for option mutations

        private readonly int CtMutOpt = DORROVANUtil.CtEnum(typeof(DBTAdv.OptMutType));

        // Number of enumerated values for target mutations

        private readonly int CtMutTarg = DORROVANUtil.CtEnum(typeof(DBTAdv.TargMutType));

        // Increment for azimuth and pitch mutations

        private readonly double ChgMutAng = DORROVANMath.RadFromDeg(5.0);

        // Constructor

        private DBTAdv
        (
            DBTAdvData data
        )
        {

            // Set data

            Data = data;

            // Make an initial candidate, using the original design

            DBTAdvCand candInit = new DBTAdvCand(data, data.Targs, data.OptsDBT);

            // Add initial candidate to pool

            Cands.Add(candInit);

            // Mutate the seed to make more candidates

            while (Cands.Count < Opts.CtCandPerGen)
            {
                // Mutations that are not permitted return null and are skipped, so this loop runs
                // until enough succeed; if no mutation can ever succeed it never ends.
                DBTAdvCand candNew = CandMut(candInit);
                if (candNew != null)
                {
                    Cands.Add(candNew);
                }
            }

            // Evolve

            for (int iGen = 0; iGen < Opts.CtGen; iGen++)
            {
                // Trimming always precedes expansion, so each generation ends with a pool of
                // CtCandPerGen candidates.
                TrimPool();
                ExpandPool();
            }

            // Sort remaining candidates

            Cands.Sort();

            // Save the best fit

            CandBest = Cands[Cands.Count - 1];
        }

        // Overall data for the advisor

        private DBTAdvData Data { get; }

        // Options for the advisor

        private DBTAdvOpts Opts
        {
            get { return Data.OptsAdv; }
        }

        // Best fit candidate; exported, from Exec

        private DBTAdvCand CandBest { get; }

        // Selecton candidates to mutate from the pool

        // Choose one candidate at random

        private DBTAdvCand CandRand()
        {
            // The fixed seed of zero makes every run on the same data return the same design.
            int idx = Rand.Next(Cands.Count);
            return Cands[idx];
        }

        // Choose two candidates at random

        private Tuple<DBTAdvCand, DBTAdvCand> PairCandRand()
        {
            // The second index is drawn from one fewer value and shifted past the first, so the
            // two picks always differ; the pool needs at least two candidates.
            int idx0 = Rand.Next(Cands.Count);
            int idx1 = Rand.Next(Cands.Count - 1);
            if (idx1 >= idx0)
            {
                ++idx1;
                // The shifted index can never reach Count, so this wrap-around branch is not
                // taken.
                if (idx1 == Cands.Count)
                {
                    idx1 = 0;
                }
            }

            return new Tuple<DBTAdvCand, DBTAdvCand>(Cands[idx0], Cands[idx1]);
        }

        // Evolve within the pool

        // Trim the pool to reduce the number of candidates

        private void TrimPool()
        {

            // Sort from low to high fitness

            Cands.Sort();

            // Randomly retain or remove candidates; higher fitness candidates
            // have higher probability of being retained

            double nKill = Cands.Count / 4.0;

            // Iterate backwards

            for (int ii = Cands.Count * 3 / 4 - 1; ii >= 0; ii--)
            {
                // Example with 20 candidates: nKill is 5, so indices 0 to 4 are kept with
                // probability 1/6, 5 to 9 with 2/6 and 10 to 14 with 3/6.
                double probKeep = (Math.Truncate(ii / nKill) + 1.0) / 6.0;

                if (Rand.NextDouble() >= probKeep)
                {
                    Cands.RemoveAt(ii);
                }
            }
        }

        // Expand the pool

        private void ExpandPool()
        {
            DBTAdvCand candChild;

            while (Cands.Count < Opts.CtCandPerGen)
            {

                // Select a production at random
                // Prob of each production is 1/2

                ProdType prod = (ProdType)Rand.Next(CtProd);

                // Mut and Cross are drawn with equal probability because CtProd counts both enum
                // values.
                switch (prod)
                {
                    case DBTAdv.ProdType.Mut:

                        // Choose one candidate at random and mutate it

                        DBTAdvCand candRand = CandRand();
                        candChild = CandMut(candRand);

                        break;

                    case DBTAdv.ProdType.Cross:

                        // Select two candidates at random and cross them

                        Tuple<DBTAdvCand, DBTAdvCand> pair = PairCandRand();
                        candChild = CandCross(pair.Item1, pair.Item2);

                        break;

                    default:
                        throw new DORROVANException(
                            "DBTAdv.ExpandPool: Invalid production type");
                }

                // A null child is a mutation that was not permitted and is simply dropped.
                if (candChild != null)
                {
                    Cands.Add(candChild);
                }
            }
        }

        // Mutation generally

        private DBTAdvCand CandMut
        (
            DBTAdvCand candBase
        )
        {

            // Validate

            if (candBase == null)
            {
                throw new DORROVANException(
                    "DBTAdv.CandMut: Base candidate not set");
            }

            // Choose a type of mutation
            // All mutation types have equal probability

            switch ((CandMutType)Rand.Next(CtMutCand))
            {
                case CandMutType.MutOpt:

                    // Mutate options

                    if (!Opts.AllowChgOptsDBT)
                    {
                        return null;
                    }

                    return CandMutOpt(candBase);

                case CandMutType.MutTarg:

                    // Mutate a target

                    return CandMutTarg(candBase);

                case CandMutType.DelTarg:

                    // Delete a target

                    if (!Opts.AllowDelTarg || (candBase.Targs.Count < 3))
                    {
                        return null;
                    }

                    return CandDelTarg(candBase);

                case CandMutType.InsTarg:

                    // Insert a target

                    if (!Opts.AllowInsTarg)
                    {
                        return null;
                    }

                    return CandInsTarg(candBase);

                default:
                    throw new DORROVANException(
                        "DBTAdv.CandMut: Invalid mutation type");
            }
        }

        // Return one of the tangent out rules, different from given rule, at random

        private DBTOutTanRule RuleTanOutRand
        (
            DBTOutTanRule rule
        )
        {
            // The draw covers one fewer value and skips past the current rule, so the result
            // always differs. Example: with 3 rules and rule 1, draws 0 and 1 give rules 0 and 2.
            int ruleInt = Rand.Next(CtRuleTanOut - 1);
            if (ruleInt >= (int)rule)
            {
                ++ruleInt;
            }
            return (DBTOutTanRule)ruleInt;
        }

        // Return one of the tangent in rules, different from given rule, at random

        private DBTInTanRule RuleTanInRand
        (
            DBTInTanRule rule
        )
        {
            int ruleInt = Rand.Next(CtRuleTanIn - 1);
            if (ruleInt >= (int)rule)
            {
                ++ruleInt;
            }
            return (DBTInTanRule)ruleInt;
        }

        // Return one of the biarc options, different from given option, at random

        private DBTBiarcRule RuleBiarcRand
        (
            DBTBiarcRule rule
        )
        {
            int ruleInt = Rand.Next(CtRuleBiarc - 1);
            if (ruleInt >= (int)rule)
            {
                ++ruleInt;
            }
            return (DBTBiarcRule)ruleInt;
        }

        // Mutate options

        private DBTAdvCand CandMutOpt
        (
            DBTAdvCand candBase
        )
        {
            // Validate

            if (candBase == null)
            {
                throw new DORROVANException(
                    "DBTAdv.CandMutOpt: Base candidate not set");
            }

            // Get the base options

            DBTOutTanRule ruleTanEntr = candBase.OptsDBT.RuleTanEntr;
            DBTOutTanRule ruleTanExit = candBase.OptsDBT.RuleTanExit;
            DBTInTanRule ruleTanIn = candBase.OptsDBT.RuleTanIn;
            DBTBiarcRule ruleBiarc = candBase.OptsDBT.RuleBiarc;

            // Choose a mutation type

            OptMutType mut =
                (OptMutType)Rand.Next(this.CtMutOpt);

            // Change one option

            switch (mut)
            {
                case OptMutType.Entr:
                    ruleTanEntr = RuleTanOutRand(ruleTanEntr);

                    break;

                case OptMutType.Exit:
                    ruleTanExit = RuleTanOutRand(ruleTanExit);

                    break;

                case OptMutType.In:
                    ruleTanIn = RuleTanInRand(ruleTanIn);

                    break;

                case OptMutType.Biarc:
                    ruleBiarc = RuleBiarcRand(ruleBiarc);

                    break;

                default:
                    throw new DORROVANException(
                        "DBTAdv.CandMutOpt: Invalid mutation type");
            }

            // Make the candidate

            DBTOpts optsMut = DBTOpts.Make(
                ruleTanEntr, ruleTanExit, ruleTanIn, ruleBiarc);

            return new DBTAdvCand(Data, candBase.Targs, optsMut);
        }

        // Mutate a target

        private DBTAdvCand CandMutTarg
        (
            DBTAdvCand candBase
        )
        {

            // Validate

            if (candBase == null)
            {
                throw new DORROVANException(
                    "DBTAdv.CandMutTarg: Base candidate not set");
            }

            // Iterate over all base targets; replacing the one with a mutation

            List<DBTTarg> targsMut = new List<DBTTarg>();
            int ctTarg = candBase.Targs.Count;
            IReadOnlyList<PosTan3> posTansSeg = candBase.GeomBore.PosTansSeg;
            // TargMut reads the actual tangent at each target from this list, so it must hold one
            // entry per target.
            if (posTansSeg.Count != ctTarg)
            {
                throw new DORROVANException(
                    "DBTAdv.CandMut: Mismatch between targets and segment endpoints");
            }

            // Only one target is changed; if that change is refused the whole candidate is
            // discarded.
            int idxMut = this.Rand.Next(ctTarg);

            for (int idx = 0; idx < ctTarg; idx++)
            {
                DBTTarg targ = candBase.Targs[idx];
                DBTTarg? targMut;
                if (idx == idxMut)
                {
                    DBTTarg? targPrev = (idx > 0) ?
                        candBase.Targs[idx - 1] : null;
                    DBTTarg? targNext = (idx < ctTarg - 1) ?
                        candBase.Targs[idx + 1] : null;
                    Vec3 tan = posTansSeg[idx].Tan;
                    double pitchAct = tan.Pitch;
                    double aziAct = tan.Azi;

                    // The first and last targets are checked against the entry and exit
                    // permissions.
                    bool ckEntry = (idx == 0);
                    bool ckExit = (idx == ctTarg - 1);

                    targMut = TargMut(
                        targ, targPrev, targNext, pitchAct, aziAct, ckEntry, ckExit);
                }
                else
                {
                    targMut = targ;
                }

                if (!targMut.HasValue)
                {
                    return null;
                }

                targsMut.Add(targMut.Value);
            }

            return new DBTAdvCand(Data, targsMut, candBase.OptsDBT);
        }

        // Amount for mutation of position

        private const double FracMutPos = 0.1;

        // Mutate a target; return null if not permitted

        private DBTTarg? TargMut
        (
            DBTTarg targBase,
            DBTTarg? targPrev,
            DBTTarg? targNext,
            double pitchAct,
            double aziAct,
            bool ckEntry,
            bool ckExit
        )
        {

            // Choose a mutation type

            TargMutType mut =
                (TargMutType)Rand.Next(this.CtMutTarg);

            // Check permissions

            switch (mut)
            {
                case TargMutType.PosX:
                    // Each refusal returns null, so that mutation is lost and another type is not
                    // tried.
                    if (ckEntry && !Opts.AllowChgPosEntry)
                    {
                        return null;
                    }
                    if (ckExit && !Opts.AllowChgPosExit)
                    {
                        return null;
                    }
                    if (targBase.IsStartProd)
                    {
                        return null;
                    }
                    break;

                case TargMutType.PosY:
                    if (ckEntry && !Opts.AllowChgPosEntry)
                    {
                        return null;
                    }
                    if (ckExit && !Opts.AllowChgPosExit)
                    {
                        return null;
                    }
                    if (targBase.IsStartProd)
                    {
                        return null;
                    }
                    break;

                case TargMutType.PosZ:
                    if (!Opts.AllowChgZ)
                    {
                        return null;
                    }
                    if (ckEntry && !Opts.AllowChgPosEntry)
                    {
                        return null;
                    }
                    if (ckExit && !Opts.AllowChgPosExit)
                    {
                        return null;
                    }
                    if (targBase.IsStartProd)
                    {
                        return null;
                    }
                    break;

                case TargMutType.Pitch:
                    if (ckEntry && !Opts.AllowChgAngEntry)
                    {
                        return null;
                    }
                    // An angle linked to its neighbour is set by that link, so it cannot be
                    // mutated on its own.
                    if (targBase.Pitch.CkLink)
                    {
                        return null;
                    }
                    break;

                case TargMutType.Azi:
                    if (ckEntry && !Opts.AllowChgAngEntry)
                    {
                        return null;
                    }
                    if (!Opts.AllowChgZ)
                    {
                        return null;
                    }
                    if (targBase.Azi.CkLink)
                    {
                        return null;
                    }
                    break;
            }

            // Alter the target parameters

            double posX = targBase.Pos.X;
            double posY = targBase.Pos.Y;
            double posZ = targBase.Pos.Z;
            DBTAng ang0 = targBase.Pitch;
            DBTAng ang1 = targBase.Azi;

            // incr is uniform in (-1, 1]; position changes reach at most 10% of the bounds along
            // that axis.
            double incr = 1.0 - this.Rand.NextDouble() * 2.0;
            switch (mut)
            {
                case TargMutType.PosX:
                    posX += Data.Bounds.X * incr * FracMutPos;
                    // X must stay strictly between its neighbours within 0.001, so targets keep
                    // their order along X; CandCross depends on that order.
                    if (((targPrev != null)
                            && DORROVANMath.LessEqual(posX, targPrev.Value.Pos.X, 0.001))
                        || ((targNext != null)
                            && DORROVANMath.GreaterEqual(posX, targNext.Value.Pos.X, 0.001)))
                    {
                        return null;
                    }
                    break;

                case TargMutType.PosY:
                    posY += Data.Bounds.Y * incr * FracMutPos;
                    break;

                case TargMutType.PosZ:
                    posZ += Data.Bounds.Z * incr * FracMutPos;
                    break;

                case TargMutType.Pitch:
                    {
                        // The new angle starts from the actual pitch of the path, not the stored
                        // target angle, and moves by at most 5 degrees.
                        double pitchNew = pitchAct + incr * this.ChgMutAng;
                        ang0 = new DBTAng(pitchNew);
                    }
                    break;

                case TargMutType.Azi:
                    {
                        double aziNew = aziAct + incr * this.ChgMutAng;
                        ang1 = new DBTAng(aziNew);
                    }
                    break;

                default:
                    throw new DORROVANException(
                        "DBTAdv.TargMut: Invalid mutation type");
            }

            // Make new target

            return new DBTTarg(new Vec3(posX, posY, posZ), ang0, ang1, targBase.IsStartProd);
        }

        // Delete a target; the first or last may not be deleted

        private DBTAdvCand CandDelTarg
        (
            DBTAdvCand candBase
        )
        {
            // Validate

            if (candBase == null)
            {
                throw new DORROVANException(
                    "DBTAdv.CandDelTarg: Base candidate not set");
            }

            // The index is drawn from 1 to Count-2, so the first and last targets are never
            // removed.
            int idxDel = Rand.Next(candBase.Targs.Count - 2) + 1;

            DBTTarg targDel = candBase.Targs[idxDel];
            // The target that starts a production is kept; the attempt returns null.
            if (targDel.IsStartProd)
            {
                return null;
            }

            List<DBTTarg> targsNew = new List<DBTTarg>();
            for (int ii = 0; ii < candBase.Targs.Count; ii++)
            {
                if (ii != idxDel)
                {
                    targsNew.Add(candBase.Targs[ii]);
                }
            }

            return new DBTAdvCand(Data, targsNew, candBase.OptsDBT);
        }

        // Make a new target; for improving by "inserting" a target that joins
        // two other targets
        // One parameter of the midpoint position and tangent is mutated
        // Not possible if idxIns is less than 1 or greater than the number of
        //  segments, or the target at idxIns minus 1 is a link to its next tangent

        private DBTTarg TargIns
        (
            DBTAdvCand candBase,
            int idxIns
        )
        {

            // Make a double at random between -1.0 and 1.0

            double randNearZero()
            {
                return 1.0 - Rand.NextDouble() * 2.0;
            }

            // Mutate a position at random
            // Result is posOrig plus a random multiple of the X distance between
            //  aTargPrev and aTargNext
            // The magnitude of the multiple is at least FracMutPos

            double posNew
            (
                double posOrig,
                DBTTarg aTargPrev,
                DBTTarg aTargNext
            )
            {
                // The offset scales with the X gap between the neighbours even when the Y or Z
                // coordinate is being changed.
                double dist = Math.Abs(aTargNext.Pos.X - aTargPrev.Pos.X);

                // The factor's magnitude lies between 0.1 and 0.5. Example: a draw of -0.5 gives
                // -0.2, then -0.3, so the result is posOrig - 0.3*dist.
                double factor = 0.4 * randNearZero();
                if (factor < 0.0)
                {
                    factor -= FracMutPos;
                }
                else
                {
                    factor += FracMutPos;
                }

                return posOrig + dist * factor;
            }

            // Mutate an angle at random

            double angNew
            (
                double angOrig
            )
            {
                return angOrig + randNearZero() * ChgMutAng;
            }

            // Validate parameters

            IReadOnlyList<double> lensAlongSeg = candBase.GeomBore.LensAlongSeg;
            // The index must lie between 1 and LensAlongSeg.Count-1 so that both idxIns-1 and
            // idxIns are valid in that list.
            if ((idxIns < 1) || (idxIns > lensAlongSeg.Count - 1))
            {
                throw new DORROVANException(
                    "DBTAdv.TargIns: Invalid insertion index");
            }
            DBTTarg targPrev = candBase.Targs[idxIns - 1];
            if ((targPrev.Pitch.Type == DBTAngType.LinkNext)
                || (targPrev.Azi.Type == DBTAngType.LinkNext))
            {
                throw new DORROVANException(
                    "DBTAdv.TargIns: Previous target linked");
            }

            // Get next target

            DBTTarg targNext = candBase.Targs[idxIns];

            // Make a target having random dependent parameter

            DBTAdv.TargMutType whichDepPar;
            bool trySel = false;
            // Redraws when PosZ or Azi is drawn but Z changes are not allowed.
            do
            {
                whichDepPar = (DBTAdv.TargMutType)Rand.Next(CtMutTarg);

                if ((whichDepPar == DBTAdv.TargMutType.PosZ)
                    || (whichDepPar == DBTAdv.TargMutType.Azi))
                {
                    // Selected one of the constant dependent parameters
                    // Check if allowed

                    if (!Opts.AllowChgZ)
                    {
                        trySel = true;
                    }
                }
                else
                {
                    // Selected an okay dependent parameter

                    trySel = false;
                }
            }

            while (trySel);

            // Make values between endpoint targets

            double lenMid = (lensAlongSeg[idxIns - 1] + lensAlongSeg[idxIns]) / 2.0;
            PosTan3 posTanMid = candBase.PlanBore.PosTanAt(lenMid);

            double posX = posTanMid.Pos.X;
            double posY = posTanMid.Pos.Y;
            double posZ = posTanMid.Pos.Z;
            double pitch = posTanMid.Tan.Pitch;
            double azi = posTanMid.Tan.Azi;

            switch (whichDepPar)
            {
                case TargMutType.PosX:
                    posX = posNew(posX, targPrev, targNext);

                    break;

                case TargMutType.PosY:
                    posY = posNew(posY, targPrev, targNext);

                    break;

                case TargMutType.PosZ:
                    posZ = posNew(posZ, targPrev, targNext);

                    break;

                case TargMutType.Pitch:
                    pitch = angNew(pitch);

                    break;

                case TargMutType.Azi:
                    azi = angNew(azi);

                    break;

                default:
                    throw new DORROVANException(
                        "DBTAdv.TargIns: Invalid mutation type");
            }

            // Make target

            return new DBTTarg(new Vec3(posX, posY, posZ),
                new DBTAng(pitch), new DBTAng(azi), false);
        }

        // Insert a target joining two existing targets; nothing may be
        // inserted before the first or after the last target; idxIns is
        // the index of the target after the insert

        private DBTAdvCand CandInsTarg
        (
            DBTAdvCand candBase
        )
        {
            // Validate

            if (candBase == null)
            {
                throw new DORROVANException(
                    "DBTAdv.CandInsTarg: Base candidate not set");
            }

            // Choose location of insertion

            int idxIns = Rand.Next(candBase.Targs.Count - 1) + 1;

            // Validate there is a cut location between existing targets
            // (i.e., tangent locations before and after are unlinked).
            // If it's linked, then element idxIns-1 has a link

            DBTTarg targPrev = candBase.Targs[idxIns - 1];
            // A linked previous target has no free cut point after it, so the attempt returns null
            // instead of reaching the throw in TargIns.
            if ((targPrev.Pitch.Type == DBTAngType.LinkNext)
                || (targPrev.Azi.Type == DBTAngType.LinkNext))
            {
                return null;
            }

            // Make list of targets and an inserted target

            List<DBTTarg> targsNew = new List<DBTTarg>();
            for (int ii = 0; ii < candBase.Targs.Count; ii++)
            {
                if (ii == idxIns)
                {
                    // Insert the target
                    // Its position is half way along the bore between existing
                    // targets, but one dependent parameter is changed

                    DBTTarg targIns = TargIns(candBase, idxIns);
                    targsNew.Add(targIns);
                }
                targsNew.Add(candBase.Targs[ii]);
            }

            return new DBTAdvCand(Data, targsNew, candBase.OptsDBT);
        }

        // Cross two candidates
        // Targets of the left candidate are copied up to some cut point
        // Targets of the right candidate are copied beyond the cut point
        // The cut is made at an X coordinate

        private DBTAdvCand CandCross
        (
            DBTAdvCand candL,
            DBTAdvCand candR
        )
        {

            int ctTargL = candL.Targs.Count;
            int ctTargR = candR.Targs.Count;

            // Choose one target index for cut location
            // Cut will be between this and its successor
            // Exclude last target from selection so cut cannot be beyond left candidate

            int idxL;
            // With two targets the draw range would be a single value; this case fixes the cut
            // between them directly.
            if (ctTargL < 3)
            {

                // If there are only two targets, cut between them

                idxL = 0;
            }
            else
            {

                // Else cut between This index and the next index

                idxL = Rand.Next(ctTargL - 1);
            }

            // Make cut location half way between targets 

            double posXcutL = candL.Targs[idxL].Pos.X;
            double posXcutR = candL.Targs[idxL + 1].Pos.X;
            double posXcut = (posXcutL + posXcutR) / 2.0;

            // Validate that the cut point does not put the right candidate beyond
            // the last target; if it does, then force the cut X value just below
            // the last target's X

            DBTTarg targLastR = candR.Targs[ctTargR - 1];
            // Keeps at least parent R's last target to the right of the cut, so the child still
            // reaches the exit.
            if (posXcut >= targLastR.Pos.X)
            {
                posXcut = targLastR.Pos.X - 1.0;
            }

            // Make list of targets from both parents

            List<DBTTarg> targsChild = new List<DBTTarg>();

            // Add targets from parent L up to the cut location

            for (int ii = 0; ii < ctTargL; ii++)
            {
                DBTTarg targCur = candL.Targs[ii];
                // Targets are assumed to be in ascending X order, so copying stops at the first
                // one past the cut.
                if (targCur.Pos.X > posXcut)
                {
                    break;
                }
                targsChild.Add(targCur);
            }

            // Add targets from parent R beyond the cut location

            for (int ii = 0; ii < ctTargR; ii++)
            {
                DBTTarg targCur = candR.Targs[ii];
                if (targCur.Pos.X > posXcut)
                {
                    targsChild.Add(targCur);
                }
            }

            // Make design options for the child
            // Tangent entry option belongs to parent L and tangent exit option
            //  to parent R
            // Tangent in and biarc options use a majority rule: they belong to
            //  the parent contributing the most to the child

            DBTOutTanRule ruleTanEntr = candL.OptsDBT.RuleTanEntr;
            DBTOutTanRule ruleTanExit = candR.OptsDBT.RuleTanExit;
            // When the cut falls in the upper half of L's targets, L gives most of the child and
            // its in and biarc rules are kept.
            DBTOpts optsTmp = (idxL >= ctTargL / 2) ?
                candL.OptsDBT : candR.OptsDBT;
            DBTInTanRule ruleTanIn = optsTmp.RuleTanIn;
            DBTBiarcRule ruleBiarc = optsTmp.RuleBiarc;
            DBTOpts optsChild = DBTOpts.Make(
                ruleTanEntr, ruleTanExit, ruleTanIn, ruleBiarc);

            // Make and return child

            return new DBTAdvCand(Data, targsChild, optsChild);
        }
    }
}
