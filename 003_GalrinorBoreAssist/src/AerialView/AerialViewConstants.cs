/*
 * String keys naming aerial-view elements. Most equal their own field name through nameof, while
 * StartPointName and EndPointName hold literals without the Name suffix. Being static readonly
 * rather than const, none can serve as a switch case label.
 */
namespace Galrinor.BoreAssist.AerialView
{
    public static class AerialViewConstants
    {
        public static readonly string StartPointName = "StartPoint";
        public static readonly string EndPointName = "EndPoint";
        public static readonly string TieDown = nameof(TieDown);
        public static readonly string TargetPoint = nameof(TargetPoint);
        public static readonly string UtilityLine = nameof(UtilityLine);
        public static readonly string UtilityVertex = nameof(UtilityVertex);
        public static readonly string Obstacle = nameof(Obstacle);

        public static readonly string ScaleHandle = nameof(ScaleHandle);
    }
}
