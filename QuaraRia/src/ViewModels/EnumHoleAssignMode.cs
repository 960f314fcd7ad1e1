namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴グループへの穴属性定義の割当方法
    /// </summary>
    public enum EnumHoleAssignMode
    {
        /// <summary>色一致または候補から自動割当</summary>
        Auto,
        /// <summary>ユーザーが選択</summary>
        Manual,
        /// <summary>該当する穴属性定義なし</summary>
        NoAssign
    }
}
