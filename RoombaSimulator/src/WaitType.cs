/*
 * Lists three measures a wait can be counted in.
 */
namespace Roomba_Simulator
{
    public enum WaitType
    {
        Distance,
        Rotation,
        Time,
    };
}
