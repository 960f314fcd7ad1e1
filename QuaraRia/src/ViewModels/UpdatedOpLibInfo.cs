/*
 * Names one updated operation library reference by hole definition, step and library path.
 * Equality compares all seven values, while the hash uses a subset of them.
 */
namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 割当後に更新されたOpライブラリの参照一件。
    /// Equal when every shown value is equal, so groups sharing one definition report it once.
    /// </summary>
    public class UpdatedOpLibInfo
    {
        public int DefHoleColor { get; set; }
        public string DefineHoleComment { get; set; }
        public int StepCount { get; set; }
        public int Step { get; set; }
        public string OpLibPath { get; set; }
        public bool IsExistToolCycle { get; set; }
        public bool IsAddChamfCycle { get; set; }

        public UpdatedOpLibInfo()
        {
        }

        /// <summary>Copies the hole definition and step, not the library.</summary>
        public UpdatedOpLibInfo(UpdatedOpLibInfo src)
        {
            // OpLibPath and both flags keep their defaults, null and false, so a copy equals its
            // source only when the source had those same values.
            DefHoleColor = src.DefHoleColor;
            DefineHoleComment = src.DefineHoleComment;
            StepCount = src.StepCount;
            Step = src.Step;
        }

        public override bool Equals(object obj)
        {
            return obj is UpdatedOpLibInfo other && DefHoleColor == other.DefHoleColor
                && DefineHoleComment == other.DefineHoleComment && StepCount == other.StepCount
                && Step == other.Step && OpLibPath == other.OpLibPath
                && IsExistToolCycle == other.IsExistToolCycle && IsAddChamfCycle == other.IsAddChamfCycle;
        }

        public override int GetHashCode()
        {
            // Uses only values that Equals also compares, so equal objects always hash alike;
            // multiplying by 4 clears the two low bits for the flags, so both flags true add 3 and
            // only the tool-cycle flag adds 2.
            return ((DefHoleColor * 397 ^ Step) * 397 ^ (OpLibPath ?? string.Empty).GetHashCode()) * 4
                + (IsExistToolCycle ? 2 : 0) + (IsAddChamfCycle ? 1 : 0);
        }
    }
}
