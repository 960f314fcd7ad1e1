/*
 * Names the machining cycles, with Japanese display text in Description attributes that
 * System.ComponentModel can read. Values 0–6 and 100–104 match MCCycleType member for member,
 * while NoCycle at 9999 has no counterpart there.
 */
using System.ComponentModel;

namespace QuaraRia.Models
{
    /// <summary>
    /// 加工方法(Opライブラリのサイクル番号。100未満はドリルサイクル、100以上はミルサイクル)
    /// </summary>
    public enum EnumCycleType
    {
        [Description("ドリル/カウンタボア")] Drill = 0,
        [Description("深穴ドリル")] PeckDrill = 1,
        [Description("チップブレーク")] ChipBreak = 2,
        [Description("タップ")] Tap = 3,
        [Description("ボーリング#1")] Bore1 = 4,
        [Description("ボーリング#2")] Bore2 = 5,
        [Description("ファインボーリング")] FineBore = 6,
        [Description("ヘリカルボア")] HelixBore = 100,
        [Description("円弧ミル")] CircleMill = 101,
        [Description("ねじ切りミル")] ThreadMill = 102,
        [Description("面取りドリル")] ChamferDrill = 103,
        [Description("輪郭面取り")] ContourChamfer = 104,
        [Description("加工なし")] NoCycle = 9999,
    }
}
