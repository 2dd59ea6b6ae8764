/*
 * Feedback strengths for RubyHapticManager.Haptic, which plays every one alike.
 */
namespace GarnoNo.Haptic
{
    public enum HapticTypes
    {
        Selection,
        LightImpact,
        MediumImpact
    }
}
