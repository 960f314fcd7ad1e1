/*
 * Lets the user enter a hole definition group's name, keeping the dialog open with an error text
 * until the name is non-empty and unique.
 */
using QuaraRia.ViewModels;
using System.Linq;
using System.Windows;

namespace QuaraRia.Views
{
    /// <summary>
    /// 穴定義グループの名前を登録・変更するダイアログ
    /// </summary>
    public partial class DialogSettingHoleGroupName : Window
    {
        private readonly DrillExpressSettingsViewModel SettingsVM;
        private readonly HoleDefGroup EditGroup;

        /// <summary>
        /// OKで閉じたときのグループ(元のグループのidと入力した名前)
        /// </summary>
        public HoleDefGroup SetHoleGroup { get; private set; }

        public DialogSettingHoleGroupName(DrillExpressSettingsViewModel deSettingsVM, HoleDefGroup holeDefGroup)
        {
            InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, deSettingsVM.GCDrillConfig.IsDarkMode);
            SettingsVM = deSettingsVM;
            EditGroup = holeDefGroup;
            HoleGroupNameTextBox.Text = holeDefGroup.hole_group_name;
            HoleGroupNameTextBox.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Spaces at either end are dropped first, so "  A " is checked and stored as "A" and
            // an all-space entry counts as empty.
            string name = HoleGroupNameTextBox.Text.Trim();
            // 穴形状定義はグループを名前で参照するので、空の名前と他のグループと同じ名前は登録しない
            string error = null;
            // The duplicate check uses case-sensitive equality and skips EditGroup by reference,
            // so keeping the group's own name passes while a name differing only in case counts as
            // new.
            if (name.Length == 0)
                error = "グループ名を入力してください";
            else if (SettingsVM.HoleDefinitionVM.HoleDefGroupList.Any(g => g.hole_group_name == name && g != EditGroup))
                error = "同じ名前のグループがあります";
            if (error != null)
            {
                ErrorTextBlock.Text = error;
                ErrorTextBlock.Visibility = Visibility.Visible;
                return;
            }
            // The result is a new group built from EditGroup with the new name; EditGroup itself
            // is not renamed here.
            SetHoleGroup = new HoleDefGroup(EditGroup) { hole_group_name = name };
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
