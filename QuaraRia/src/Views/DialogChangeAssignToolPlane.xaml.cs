/*
 * Lets the user pick a tool plane for a plane assignment, for one hole group, or for several hole
 * groups. Each constructor fills either PlaneAssignVM or HoleAssignVM and makes it the
 * DataContext; the other field keeps its default-constructed instance. The selection handler keeps
 * the chosen plane and enables OK only when it differs from the current one; OK stores it in
 * SelectToolPlane and closes with true, and Cancel closes with false.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QuaraRia.ViewModels;
using System.Windows.Media.TextFormatting;
using QuaraRia.Models;
using System.Windows.Controls;
using System.Linq.Expressions;

namespace QuaraRia.Views
{
    /// <summary>
    /// Логика взаимодействия для DialogChangeAssignToolPlane.xaml
    /// </summary>
    public partial class DialogChangeAssignToolPlane : Window
    {
        /// <summary>
        /// Both view model fields start as new instances so the selection handler can read PlaneId
        /// and HolePlane whichever constructor ran; the unused one keeps its default values.
        /// </summary>
        public HoleGroupAssignPlaneViewModel PlaneAssignVM = new HoleGroupAssignPlaneViewModel();
        public HoleGroupAssignViewModel HoleAssignVM = new HoleGroupAssignViewModel();

        /// <summary>
        /// Result read by the caller after OK.
        /// </summary>
        public ToolPlaneInfo SelectToolPlane = new ToolPlaneInfo();
        private ToolPlaneInfo newToolPlane = new ToolPlaneInfo();

        public DialogChangeAssignToolPlane(HoleGroupAssignPlaneViewModel plAssignVM, bool IsDarkMode)
        {
            this.InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            PlaneAssignVM = plAssignVM;

            this.DataContext = PlaneAssignVM;
            // Preselects the entry whose holeplane equals the current PlaneId; FirstOrDefault
            // gives null when no entry matches.
            ToolPlaneListComboBox.SelectedItem = plAssignVM.ToolPlaneAssignableList.FirstOrDefault(TlPln => TlPln.holeplane == plAssignVM.PlaneId);
        }

        public DialogChangeAssignToolPlane(HoleGroupAssignViewModel hlAssignVM, bool IsDarkMode)
        {
            this.InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            HoleAssignVM = hlAssignVM;

            this.DataContext = HoleAssignVM;
            // Same preselection, keyed on the group's HolePlane.
            ToolPlaneListComboBox.SelectedItem = hlAssignVM.ToolPlaneAssignableList.FirstOrDefault(TlPln => TlPln.holeplane == hlAssignVM.HolePlane);
        }

        public DialogChangeAssignToolPlane(List<HoleGroupAssignViewModel> listHlAssignVM, bool IsDarkMode)
        {
            this.InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            // One assignable list per group; their intersection uses ToolPlaneInfo's Equals and
            // GetHashCode, and Aggregate without a seed throws if the group list is empty.
            List<List<ToolPlaneInfo>> list = new List<List<ToolPlaneInfo>>();

            foreach (HoleGroupAssignViewModel hlAssignVM in listHlAssignVM)
            {
                list.Add(hlAssignVM.ToolPlaneAssignableList);
            }

            //　共通した座標系定義割当を探し出し、リストcommonToolPlaneListに格納しておく
            List<ToolPlaneInfo> commonToolPlaneList
                = list.Aggregate(
                    (prevList, nextList) => prevList.Intersect(nextList).ToList());
            // The intersection goes into the default PlaneAssignVM, which then serves as the
            // DataContext.
            PlaneAssignVM.ToolPlaneAssignableList = commonToolPlaneList;

            this.DataContext = PlaneAssignVM;
            // Preselects the first entry that shares holeplane with the first common entry;
            // indexing [0] needs the intersection to be non-empty.
            ToolPlaneListComboBox.SelectedItem = commonToolPlaneList.FirstOrDefault(TlPln => TlPln.holeplane == commonToolPlaneList[0].holeplane);
        }

        private void ToolPlaneListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;

            newToolPlane = (ToolPlaneInfo)combo.SelectedItem;
            
            // OK is disabled when the choice matches either current value; for example, with
            // PlaneId 3, choosing a plane with holeplane 3 disables it and holeplane 5 enables it.
            if(newToolPlane.holeplane == PlaneAssignVM.PlaneId || newToolPlane.holeplane == HoleAssignVM.HolePlane)
                ChangeAssignOkButton.IsEnabled = false;
            else
                ChangeAssignOkButton.IsEnabled = true;
        }

        private void ChangeAssignOkButton_Click(object sender, RoutedEventArgs e)
        {
            // Published through the public field for the caller to read once ShowDialog returns
            // true.
            SelectToolPlane = newToolPlane;
            this.DialogResult = true;
        }

        private void ChangeAssignCancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
