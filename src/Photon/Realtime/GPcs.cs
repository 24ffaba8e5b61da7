/*
 * Holds one string constant used as an achievement identifier.
 */
namespace Photon.Realtime
{
    public static class GPcs
    {
		public const string achievement_test_achievement                       = "ACHIEVEMENT_ID_PLACEHOLDER";
    }
}
