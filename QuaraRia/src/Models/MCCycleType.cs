/*
 * Host cycle numbers matching EnumCycleType value for value, so casting between the two keeps the
 * cycle; EnumCycleType.NoCycle at 9999 has no member here.
 */
namespace QuaraRia.Models
{
    /// <summary>
    /// ホストのサイクル番号
    /// </summary>
    public enum MCCycleType
    {
        CYCLE_ID_DRILL = 0,
        CYCLE_ID_PECK = 1,
        CYCLE_ID_CHIPBREAK = 2,
        CYCLE_ID_TAP = 3,
        CYCLE_ID_BORE1 = 4,
        CYCLE_ID_BORE2 = 5,
        CYCLE_ID_FINEBORE = 6,
        CYCLE_ID_HELIX = 100,
        CYCLE_ID_CIR = 101,
        CYCLE_ID_THREAD = 102,
        CYCLE_ID_CHAMFER = 103,
        CYCLE_ID_CONTOUR = 104,
    }
}
