/*
 * Lets the user pick a different hole-definition assignment for one hole group or for several at
 * once. The single-group constructor binds the given view model and preselects it; the list
 * constructor offers only the assignments common to every group. Each combo selection is stored
 * and decides whether OK is enabled; OK copies it into the public HoleAssignVM field and closes
 * with true, and Cancel closes with false. The caller reads HoleAssignVM after ShowDialog.
 */
using System;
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
    /// Логика взаимодействия для DialogChangeAssignHoleDefinition.xaml
    /// </summary>
    public partial class DialogChangeAssignHoleDefinition : Window
    {
        /// <summary>
        /// Holds the result after OK; in the list constructor it starts as a new view model and
        /// becomes null when the groups share no assignment.
        /// </summary>
        public HoleGroupAssignViewModel HoleAssignVM = new HoleGroupAssignViewModel();
        /// <summary>
        /// Stays empty in the single-group constructor, and the selection handler uses its count to
        /// tell which constructor built the dialog.
        /// </summary>
        private List<HoleGroupAssignViewModel> ListHlAssignVM = new List<HoleGroupAssignViewModel>();
        /// <summary>
        /// Last item chosen in the combo; OK publishes it.
        /// </summary>
        private HoleGroupAssignViewModel newHoleAssgn = new HoleGroupAssignViewModel();


        public DialogChangeAssignHoleDefinition(HoleGroupAssignViewModel hlAssignVM, bool IsDarkMode)
        {
            this.InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            HoleAssignVM = hlAssignVM;
            this.DataContext = HoleAssignVM;
            // Selecting the passed view model itself makes the current assignment the initial
            // choice.
            HoleGroupNominateComboBox.SelectedItem = HoleAssignVM;//　初期設定する
        }

        /// <summary>
        /// The common entries are found with Intersect, so matching uses the view model's Equals
        /// and GetHashCode. Aggregate without a seed throws if listHlAssignVM is empty. When
        /// something is in common, the combo lists the intersection and preselects the first
        /// group's definition if it is among them. When nothing is in common, DataContext is null.
        /// </summary>
        public DialogChangeAssignHoleDefinition(List<HoleGroupAssignViewModel> listHlAssignVM, bool IsDarkMode)
        {
            this.InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);
            ListHlAssignVM = listHlAssignVM;

            // One candidate list per selected group, intersected below.
            List< List< HoleGroupAssignViewModel >> list = new List< List < HoleGroupAssignViewModel >>();

           foreach (HoleGroupAssignViewModel hlAssignVM in ListHlAssignVM)
            {
                list.Add(hlAssignVM.HoleGroupAssignableList);
            }

            //　共通した加工穴割当を探し出し、リストcommonHoleAssignableListに格納しておく
            List<HoleGroupAssignViewModel> commonHoleAssignableList
                = list.Aggregate(
                    (prevList, nextList) => prevList.Intersect(nextList).ToList());

            if (commonHoleAssignableList.Count > 0)
            {
                //　候補を表示する
                HoleAssignVM.HoleGroupAssignableList = commonHoleAssignableList;
                this.DataContext = HoleAssignVM;
                // The combo shows each entry's HoleCommnet property, and the string must match
                // that property name exactly as spelled.
                HoleGroupNominateComboBox.DisplayMemberPath = "HoleCommnet";
                // The first group's current definition is preselected only if it is among the
                // intersected items; otherwise nothing appears selected.
                HoleGroupNominateComboBox.SelectedItem = ListHlAssignVM[0];

            }
            else
            {
                // Null here means the caller reading HoleAssignVM after the dialog gets null.
                HoleAssignVM = null;
                HoleGroupNominateComboBox.SelectedItem = null;
            }
            // Runs in both branches, so the no-common-entry case ends with a null DataContext.
            this.DataContext = HoleAssignVM;
        }

        private void HoleGroupNominateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            newHoleAssgn = (HoleGroupAssignViewModel)combo.SelectedItem;
            // In list mode OK is enabled if the choice differs from at least one group's current
            // assignment; for example, with two groups assigned X and Y, choosing X still enables
            // OK because the second group differs, and OK stays off only when every group already
            // has it.
            if (ListHlAssignVM.Count > 0)
            {
                ChangeAssignOkButton.IsEnabled = false;

                foreach ( HoleGroupAssignViewModel hlAssignVM in ListHlAssignVM )
                {
                    if (!newHoleAssgn.Equals(hlAssignVM))
                    {
                        ChangeAssignOkButton.IsEnabled = true;
                        break;
                    }
                }
            }
            else
            {
                // In single mode the comparison is by AssignId rather than Equals, so OK is
                // disabled when the current assignment is chosen again.
                if (newHoleAssgn.AssignId == HoleAssignVM.AssignId)
                {
                    ChangeAssignOkButton.IsEnabled = false;
                }
                else
                {
                    ChangeAssignOkButton.IsEnabled = true;
                }
            }
        }

        private void ChangeAssignOkButton_Click(object sender, RoutedEventArgs e)
        {
            // Published through the public field for the caller to read once ShowDialog returns
            // true.
            HoleAssignVM = newHoleAssgn;
            this.DialogResult = true;
        }

        private void ChangeAssignCancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
