/*
 * Target environments for the Adjust SDK: sandbox for testing or production.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
