/*
 * Records one hole step that gets no toolpath: its hole group, step number and message.
 */
namespace QuaraRia.ViewModels
{
    /// <summary>
    /// ツールパスを作成できない穴段: 穴グループ、穴段、理由
    /// </summary>
    public class TpOpAssignError
    {
        public HoleGroupAssignViewModel HoleAssign { get; set; }
        public int Step { get; set; }
        public string ErrorMessage { get; set; }
    }
}
