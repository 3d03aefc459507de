/*
 * Holds the maximum distance allowed between a bore's start and end locations.
 */
namespace Galrinor.BoreAssist.Services
{
    public static class ValidBoreConstants
    {
        public static double MaxCenterLineDistance = 2000;
    }
}
