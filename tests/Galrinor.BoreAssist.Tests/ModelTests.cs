using System;
using System.Linq;
using Galrinor.BoreAssist.Enums;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Xunit;

namespace Galrinor.BoreAssist.Tests
{
    /// <summary>The tier tests share the FeatureFlagService singleton: they run in its collection and leave a Base user.</summary>
    [Collection("FeatureFlagService")]
    public class ModelTests
    {
        private static void SignIn(UserTier tier) => FeatureFlagService.Setup(new UserInformation(tier, "T", "User", "", ""));

        [Fact]
        public void AddMoveAndLinkTargets()
        {
            var bore = PlannedSite.Bore();
            var first = bore.TargetPoints[0];
            var second = new TargetPoint { X = 22, Y = -2, Pitch = 0.1 };

            bore.AddTarget(second, PitchType.LinkPrevious);
            Assert.Equal(new[] { 15.0, 22 }, bore.TargetPoints.Select(t => t.X));
            Assert.Equal((PitchType.LinkNext, AzimuthType.LinkNext, PitchType.LinkPrevious, AzimuthType.LinkPrevious, (double?)null),
                (first.PitchType, first.AzimuthType, second.PitchType, second.AzimuthType, second.Pitch));
            // The linked pair shares the rod plan's pitch.
            Assert.Equal((0.1419, 0.1419), (Math.Round(TargetPointLinkingService.PitchAtTarget(first, bore).Value, 4), Math.Round(TargetPointLinkingService.PitchAtTarget(second, bore).Value, 4)));

            // A drag step unlinks both halves; crossing a neighbour re-sorts.
            bore.MoveTargetAndSort(second, new Point3D { X = 21, Y = -2 });
            Assert.Equal((PitchType.Unspecified, PitchType.Unspecified), (first.PitchType, second.PitchType));
            bore.MoveTargetAndSort(second, new Point3D { X = 10, Y = -2 });
            Assert.Equal(new[] { second, first }, bore.TargetPoints);

            bore.LinkTargetToNext(second);
            Assert.Equal((PitchType.LinkNext, PitchType.LinkPrevious, PitchType.Unspecified), (second.PitchType, first.PitchType, bore.Start.PitchType));
            TargetPointLinkingService.Unlink(first, bore);
            Assert.Equal((AzimuthType.Unspecified, AzimuthType.Unspecified), (first.AzimuthType, second.AzimuthType));

            // Without targets the start links to the end; unlinking either end clears both.
            bore.TargetPoints.Clear();
            TargetPointLinkingService.LinkNext(bore.Start, bore);
            TargetPointLinkingService.UnlinkEnd(bore);
            Assert.Equal((PitchType.Unspecified, PitchType.Unspecified), (bore.Start.PitchType, bore.End.PitchType));
            TargetPointLinkingService.LinkNext(bore.Start, bore);
            TargetPointLinkingService.UnlinkStart(bore);
            Assert.Equal((PitchType.Unspecified, PitchType.Unspecified), (bore.Start.PitchType, bore.End.PitchType));
        }

        [Fact]
        public void TargetAddedBehindStartExtendsGroundBack()
        {
            // As the target input adds one 0.5 m deep at -5 m; the start elevation is 100.
            var bore = PlannedSite.Bore();
            var target = new TargetPoint { X = -5, Y = bore.GetTopographyHeight(-5) - 0.5 };
            bore.AddTarget(target, PitchType.Unspecified);
            Assert.Equal((-5.0, 0.0, 100.0), (bore.TopographyPoints[0].RelativeBorePoint.X, bore.TopographyPoints[0].RelativeBorePoint.Y, bore.TopographyPoints[0].Elevation));
            Assert.Equal(-0.5, target.Y, 9);
        }

        [Fact]
        public void TopographyEditsKeepTargetDepths()
        {
            var bore = PlannedSite.Bore();
            var target = bore.TargetPoints[0];
            double[] Heights() => new[] { Math.Round(target.Y, 9), Math.Round(bore.End.Y, 9) }.Concat(bore.TopographyPoints.Select(t => Math.Round(t.RelativeBorePoint.Y, 9))).ToArray();

            bore.AddTopography(10, 101);
            Assert.Equal(new[] { (0.0, 100.0), (10, 101), (30, 100) }, bore.TopographyPoints.Select(t => (t.RelativeBorePoint.X, t.Elevation)));
            Assert.Equal(new[] { -2.25, -1, 0, 1, 0 }, Heights());
            var point = bore.TopographyPoints[1];
            Assert.True(bore.UpdateTopographyPoint(point, 20, 102));
            Assert.Equal(-1.5, target.Y, 9);
            // Onto another point's distance is refused.
            Assert.False(bore.UpdateTopographyPoint(point, 30, 102));
            // Lowering the start re-zeroes the profile; the bore keeps its depths.
            Assert.True(bore.UpdateTopographyPoint(bore.TopographyPoints[0], 0, 98));
            Assert.Equal((98.0, -1.0, 101.0), (bore.StartElevation, bore.Start.Y, bore.GetElevationAtCenterLineDistance(15)));
            Assert.Equal(new[] { 0.0, 1, 0, 4, 2 }, Heights());
            bore.RemoveTopographyPoint(point);
            Assert.Equal(new[] { -2, 1, 0, 2.0 }, Heights());
            Assert.Throws<ArgumentException>(() => bore.AddTopography(0, 99));

            // A bore made without GPS ends edits its ground all the same, with no map positions.
            var plain = new BorePath { Start = new TargetPoint { Y = 99 }, End = new TargetPoint { X = 30, Y = 99 } };
            plain.TopographyPoints.Add(new TopographyPoint(plain, 0, 100));
            plain.AdjustTopographyToCoverAllBorePoints();
            plain.AddTopography(10, 101);
            Assert.True(plain.UpdateTopographyPoint(plain.TopographyPoints[1], 12, 102));
            Assert.Equal((12.0, 2.0, null), (plain.TopographyPoints[1].RelativeBorePoint.X, plain.TopographyPoints[1].RelativeBorePoint.Y, plain.TopographyPoints[1].GpsLocation));
        }

        [Fact]
        public void MoveBoreEndPoints()
        {
            var coords = PlannedSite.Coords;
            var manager = new UpdateBoreEndPointsManager(coords);
            try
            {
                SignIn(UserTier.Base);
                var site = PlannedSite.Build(false);
                var bore = site.SelectedBore;
                bore.UpdateTopographyPoint(bore.TopographyPoints[1], 30, 103);

                // End pulled in to 20 m keeps 1 m of depth under the sloping ground (2 m there).
                manager.UpdateEndPoint(site, coords.GetLocationStraightEastFromLocation(bore.StartLocation, 20));
                Assert.Equal((20.0, 1.0), (Math.Round(bore.End.X, 6), Math.Round(bore.End.Y, 6)));
                // Beyond 2000 m the move is ignored.
                manager.UpdateEndPoint(site, coords.GetLocationStraightEastFromLocation(bore.StartLocation, 2500));
                Assert.Equal(20, bore.End.X, 6);
                // Start 5 m further west: a Base user's target keeps its X, the profile keeps its place.
                manager.UpdateStartPoint(site, coords.GetLocationStraightWestFromLocation(bore.StartLocation, 5));
                Assert.Equal((25.0, 15.0, 5.0), (Math.Round(bore.End.X, 6), bore.TargetPoints[0].X, Math.Round(bore.TopographyPoints[0].RelativeBorePoint.X, 6)));
                // The release then covers the new start with ground: the ground keeps its elevations.
                bore.AdjustTopographyToCoverAllBorePoints();
                Assert.Equal(new[] { 100.0, 100, 102 }, bore.TopographyPoints.Select(t => Math.Round(t.Elevation, 6)));
                // A Silver user's target keeps its map position.
                SignIn(UserTier.Silver);
                bore = PlannedSite.Bore();
                manager.UpdateStartPoint(new Worksite(new() { bore }), coords.GetLocationStraightWestFromLocation(bore.StartLocation, 5));
                Assert.Equal((35.0, 20.0), (Math.Round(bore.End.X, 6), Math.Round(bore.TargetPoints[0].X, 6)));
            }
            finally
            {
                SignIn(UserTier.Base);
            }
        }

        [Fact]
        public void FeaturesGatedByUserTier()
        {
            try
            {
                Assert.Equal(new[] { false, true, true }, new[] { UserTier.Base, UserTier.Silver, UserTier.Gold }
                    .Select(tier => { SignIn(tier); return FeatureFlagService.Instance.CanI(FeatureFlag.Have3DBores); }));
            }
            finally
            {
                SignIn(UserTier.Base);
            }
        }
    }
}
