/*
 * Drives a settings page for editing hole standard items, where each item has a type, a style and
 * a table of value rows, and the page works on a view model built from the one passed in. The type
 * tab filters which items are shown. Checking an item's radio button makes it the view model's
 * SelectStd, and most later handlers read and change that item and its std_table_val rows. Item
 * std_id and row val_id values are kept equal to 1-based positions in their collections, so every
 * add, delete or move renumbers them, and the row handlers use val_id as an index. Saving copies
 * the edited lists into the global settings and writes them to the settings file when a path is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design.Serialization;
using System.Collections.ObjectModel;

using QuaraRia.ViewModels;
using QuaraRia.Models;

namespace QuaraRia.Views
{
    /// <summary>
    /// SettingHoleStandardPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingHoleStandardPage : Page
    {
        /// <summary>
        /// Frame hosting this page; its DataContext is pointed at the edited view model in the
        /// constructor.
        /// </summary>
        Frame SettingFrame;
        /// <summary>
        /// The instance created here is replaced in the constructor by one built from the caller's
        /// view model, and every handler reads and writes through this field.
        /// </summary>
        DrillExpressSettingsViewModel EditSettingsVM = new DrillExpressSettingsViewModel();

        public SettingHoleStandardPage(Frame settingsFrame, DrillExpressSettingsViewModel deSettingsVM )
        {
            InitializeComponent();
            // Detail and table-style panels stay hidden until an item is checked in the list.
            StandardDetailStackPanel.Visibility = Visibility.Collapsed;
            StandardTableStyleStackPanel.Visibility = Visibility.Collapsed;           
            SettingFrame = settingsFrame;
            EditSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);

            // The theme follows the dark-mode flag of the edited view model's config.
            GCDrillExpressCommonEvent.SwitchTheme<SettingHoleStandardPage>(this, EditSettingsVM.GCDrillConfig.IsDarkMode);

            EditSettingsVM.SetStandardItemEditableStd();
            // Dirty state is reset after the editable setup, so change tracking starts from the
            // state as loaded.
            EditSettingsVM.HoleStandardVM.ResetPropertyIsDirty();

            // All items start visible, matching tab index 0, which shows every type.
            foreach ( StandardItem standard in EditSettingsVM.HoleStandardVM.HoleStandardItems)
            {
                standard.IsVisible = true;
            }

            // Subscribed only after InitializeComponent, so selection changes raised while the
            // XAML loads do not reach the handler.
            StandardTypeTab.SelectionChanged += StandardTypeTab_SelectionChanged;
            this.DataContext = EditSettingsVM;
            // The frame gets the same DataContext, so content bound through the frame sees this
            // edited view model.
            SettingFrame.DataContext = EditSettingsVM;
        }

        /// <summary>
        /// Filters the item list by the selected tab: index 0 shows every item, and any other index
        /// is converted to an EnumStdType so that only items with that std_enum_type stay visible.
        /// The detail panel is hidden and the list's radio buttons are cleared, so no item is left
        /// shown as selected after the filter changes.
        /// </summary>
        private void StandardTypeTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedIndex = StandardTypeTab.SelectedIndex;

            StandardDetailStackPanel.Visibility = Visibility.Collapsed;
            StandardSelectMessageTextBlock.Visibility = Visibility.Visible;

            GCDrillExpressCommonEvent.ClearRadioButtonsSelection(StandardTypeListItemsControl);

            foreach (StandardItem standard in EditSettingsVM.HoleStandardVM.HoleStandardItems)
            {
                if( 0 == selectedIndex )
                {
                    standard.IsVisible = true;
                    continue;
                }
                // The raw tab index is passed to the helper, so the tab order must line up with
                // the enum's integer values.
                if( EnumConvertHelper.GetEnumValueFromInt<EnumStdType>(selectedIndex) 
                        == standard.std_enum_type)
                {
                    standard.IsVisible = true;
                }
                else
                {
                    standard.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Appends a new editable item that holds one initial row with val_id 1. The std_id is set
        /// after Add from the new Count, so with three items already present the new item gets
        /// std_id 4, which keeps ids equal to 1-based positions.
        /// </summary>
        private void AddHoleStandardButton_Click(object sender, RoutedEventArgs e)
        {
            StandardItem newStandardItem = new StandardItem();
            StandardValue initValue = new StandardValue();
            initValue.val_id = 1;

            newStandardItem.std_table_val.Add(initValue);
            newStandardItem.IsEditableStd = true;
            EditSettingsVM.HoleStandardVM.HoleStandardItems.Add(newStandardItem);
            newStandardItem.std_id = EditSettingsVM.HoleStandardVM.HoleStandardItems.Count;
        }


        /// <summary>
        /// Shared Checked handler for the item list's radio buttons. Each button's DataContext is
        /// the StandardItem it stands for, and setting SelectStd makes that item the target of the
        /// type, style and row handlers below. If the DataContext is not a StandardItem, the cast
        /// leaves SelectStd null.
        /// </summary>
        private void StandardList_Checked(object sender, RoutedEventArgs e)
        {
            StandardSelectMessageTextBlock.Visibility = Visibility.Hidden;
            StandardDetailStackPanel.Visibility = Visibility.Visible;
            StandardTableStyleStackPanel.Visibility = Visibility.Visible;

            RadioButton rb = (RadioButton)sender;
            StandardItem selectedStandardItem = rb.DataContext as StandardItem;
            EditSettingsVM.HoleStandardVM.SelectStd = selectedStandardItem;
        }

        /// <summary>
        /// Removes SelectStd only when the confirmation dialog returns true, then renumbers the
        /// remaining items so std_id again runs from 1 to Count. For example, deleting the second
        /// of four items leaves ids 1, 2, 3 instead of 1, 3, 4.
        /// </summary>
        private void DeleteHoleStandardButton_Click(object sender, RoutedEventArgs e)
        {
            var result
                    = GCDrillExpressCommonEvent.DeleteConfirmDialobShow(this, "選択している穴規格定義",
                                EditSettingsVM.GCDrillConfig.IsDarkMode);
            if (result == true)
            {
                // itemを削除
                StandardItem selectedStd
                        = EditSettingsVM.HoleStandardVM.SelectStd;
                EditSettingsVM.HoleStandardVM.HoleStandardItems.Remove(selectedStd);

                // id整列
                int id = 0;
                foreach (StandardItem standardItem
                    in EditSettingsVM.HoleStandardVM.HoleStandardItems)
                {
                    id++;
                    standardItem.std_id = id;
                }

                // Returns the page to the prompt state it shows before any item is checked.
                StandardDetailStackPanel.Visibility = Visibility.Collapsed;
                StandardSelectMessageTextBlock.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Adjusts the table columns and style controls to the selected item's type. A null
        /// SelectedValue is first set back to the item's current type. The type is compared by its
        /// enum name, and each branch sets the column visibilities, whether the fixed-value and
        /// diameter-rate style buttons are enabled, the label texts and the grid width. A type that
        /// matches none of the three branches leaves every optional column collapsed and the other
        /// controls unchanged.
        /// </summary>
        private void StandardTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox stdTypeComBox = (ComboBox)sender;
            if (stdTypeComBox.SelectedValue == null)
            {
                stdTypeComBox.SelectedValue = EditSettingsVM.HoleStandardVM.SelectStd.std_enum_type;
            }

            string currentStdType 
                = EditSettingsVM.HoleStandardVM.SelectStd.std_enum_type.ToString();

            // 非表示設定
            Visibility pitchColVisibility = Visibility.Collapsed;
            Visibility centerDepthVisibility = Visibility.Collapsed;
            Visibility centChamferVisibility = Visibility.Collapsed;
            Visibility preHoleDiamVisibility = Visibility.Collapsed;
            Visibility addPreHoleDepthVisibility = Visibility.Collapsed;

            if (currentStdType == "DRILL" || currentStdType == "REAM_BORING")
            {
                pitchColVisibility = Visibility.Collapsed;
                centerDepthVisibility = Visibility.Visible;
                centChamferVisibility = Visibility.Collapsed;
                preHoleDiamVisibility = Visibility.Visible;
                addPreHoleDepthVisibility = Visibility.Visible;

                FixValueRadioButton.IsEnabled = true;
                DiamRateRadioButton.IsEnabled = true;

                DiamRateTextBlock.Text = "センタ深さ = 穴直径 ×";
                FixValueTextBlock.Text = "センタ深さ";
                StandardTableDataGrid.Width = 419;
            }
            else if (currentStdType == "TAP")
            {
                pitchColVisibility = Visibility.Visible;
                centerDepthVisibility = Visibility.Visible;
                centChamferVisibility = Visibility.Collapsed;
                preHoleDiamVisibility = Visibility.Visible;
                addPreHoleDepthVisibility = Visibility.Visible;

                FixValueRadioButton.IsEnabled = false;
                DiamRateRadioButton.IsEnabled = false;

                DiamRateTextBlock.Text = "センタ深さ = 穴直径 ×";
                FixValueTextBlock.Text = "センタ深さ";

                // TAP disables the fixed-value and diameter-rate styles, so an item already using
                // either of them is switched to Table to keep it on an allowed style.
                if (EditSettingsVM.HoleStandardVM.SelectStd.std_enum_style == EnumStdStyle.FixValue 
                    ||EditSettingsVM.HoleStandardVM.SelectStd.std_enum_style == EnumStdStyle.DiamRate)
                {
                    EditSettingsVM.HoleStandardVM.SelectStd.std_enum_style = EnumStdStyle.Table;
                }

                StandardTableDataGrid.Width = 610;
            }
            else if (currentStdType == "CHAMFER")
            {
                pitchColVisibility = Visibility.Collapsed;
                centerDepthVisibility = Visibility.Collapsed;
                centChamferVisibility = Visibility.Visible;
                preHoleDiamVisibility = Visibility.Collapsed;
                addPreHoleDepthVisibility = Visibility.Collapsed;
               
                FixValueRadioButton.IsEnabled = true;
                DiamRateRadioButton.IsEnabled = true;

                DiamRateTextBlock.Text = "面取り幅 = 穴直径 ×";
                FixValueTextBlock.Text = "面取り幅";

                StandardTableDataGrid.Width = 324;
            }

            // Columns are matched by header text, so these strings must equal the XAML headers
            // exactly. Headerless columns are skipped, and columns with any other header keep
            // their visibility.
            foreach (DataGridColumn col in StandardTableDataGrid.Columns)
            {
                if( col.Header == null)
                {
                    continue;
                }
                if (col.Header.ToString() == "ピッチ") col.Visibility = pitchColVisibility;
                if (col.Header.ToString() == "センタ深さ") col.Visibility = centerDepthVisibility;
                if (col.Header.ToString() == "面取り幅") col.Visibility = centChamferVisibility;
                if (col.Header.ToString() == "下穴径") col.Visibility = preHoleDiamVisibility;
                if (col.Header.ToString() == "下穴追加深さ") col.Visibility = addPreHoleDepthVisibility;
            }
        }


        /// <summary>
        /// When a style button is checked for an item whose std_id is not 0 and whose table is
        /// empty, one initial row with val_id 1 is added so the grid has a row to edit.
        /// </summary>
        private void StandardTableStyleRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (EditSettingsVM.HoleStandardVM.SelectStd.std_id != 0 
                    && EditSettingsVM.HoleStandardVM.SelectStd.std_table_val.Count < 1)
            {
                StandardValue initValue = new StandardValue();
                initValue.val_id = 1;
                EditSettingsVM.HoleStandardVM.SelectStd.std_table_val.Add(initValue);
            }
        }


        /// <summary>
        /// Enables the row buttons from the grid selection. With exactly one row selected,
        /// inserting below is allowed, and moving and deleting are enabled too unless the grid
        /// holds only one row, in which case those three keep their earlier state. With several
        /// rows selected only delete is enabled, and not when every row is selected, so a multi-row
        /// delete cannot remove all rows. With nothing selected all four buttons are disabled.
        /// </summary>
        private void StandardTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            if (dg.SelectedItems.Count == 1)
            {
                AddLowerRowButton.IsEnabled = true;

                if (dg.Items.Count == 1) return;
                MoveUpperRowButton.IsEnabled = true;
                MoveLowerRowButton.IsEnabled = true;
                DeleteRowButton.IsEnabled = true;
            }
            else
            {
                MoveUpperRowButton.IsEnabled = false;
                MoveLowerRowButton.IsEnabled = false;
                AddLowerRowButton.IsEnabled = false;
                DeleteRowButton.IsEnabled = false;

                if( dg.SelectedItems.Count > 0)
                {
                    if (dg.Items.Count == dg.SelectedItems.Count) return;
                    DeleteRowButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Moves the selected row one place up or down, depending on which button raised the event.
        /// val_id is taken as the 1-based position: moving row 3 up sets selectedRowNum to 2 and
        /// swaps indexes 2 and 1. Rows are then renumbered in collection order, and the row whose
        /// new id equals selectedRowNum, which is the moved row, is reselected. At the first or
        /// last row no swap happens and selectedRowNum stays 0, so no row is reselected.
        /// </summary>
        private void MoveRowButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            StandardValue selected_stdVal = (StandardValue)StandardTableDataGrid.SelectedItem;
            ObservableCollection<StandardValue> stdValCollection = EditSettingsVM.HoleStandardVM.SelectStd.std_table_val;

            int selectedRowNum = 0;

            if (btn.Name == "MoveUpperRowButton" && selected_stdVal.val_id > 1)
            {
                selectedRowNum = selected_stdVal.val_id - 1;
                stdValCollection.Swap(selected_stdVal.val_id - 1, selectedRowNum - 1);
            }
            else if (btn.Name == "MoveLowerRowButton" && selected_stdVal.val_id < stdValCollection.Count)
            {
                selectedRowNum = selected_stdVal.val_id + 1;
                stdValCollection.Swap(selected_stdVal.val_id - 1, selectedRowNum - 1);
            }

            int renumberId = 0;
            foreach (StandardValue stdVal in stdValCollection)
            {
                renumberId++;
                stdVal.val_id = renumberId;

                if (renumberId == selectedRowNum)
                {
                    StandardTableDataGrid.SelectedItem = stdVal;
                }
            }
        }

        /// <summary>
        /// Inserts an empty row above or below the selected row, using val_id as its 1-based
        /// position. For a selected row with val_id 3, the upper button inserts at index 2 and the
        /// lower button at index 3. All rows are then renumbered so that val_id matches the new
        /// order.
        /// </summary>
        private void AddRowButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            StandardValue selected_stdVal = (StandardValue)StandardTableDataGrid.SelectedItem;
            ObservableCollection<StandardValue> stdValCollection = EditSettingsVM.HoleStandardVM.SelectStd.std_table_val;
            StandardValue insertRowVal = new StandardValue();

            if ( btn.Name == "AddUpperRowButton")
                stdValCollection.Insert(selected_stdVal.val_id - 1, insertRowVal);
            else if(btn.Name == "AddLowerRowButton")
                stdValCollection.Insert(selected_stdVal.val_id, insertRowVal);

            int renumberId = 0;
            foreach (StandardValue stdVal in stdValCollection)
            {
                renumberId++;
                stdVal.val_id = renumberId;
            }
        }

        private void DelRowButton_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied to a list before the dialog, so the removal loop does not
            // iterate the grid's live selection while the collection changes.
            List<StandardValue> listVal = StandardTableDataGrid.SelectedItems.Cast<StandardValue>().ToList();
            ObservableCollection<StandardValue> stdValCollection
                = EditSettingsVM.HoleStandardVM.SelectStd.std_table_val;

            var result
                    = GCDrillExpressCommonEvent.DeleteConfirmDialobShow(this, "穴規格テーブルから選択した行",
                                EditSettingsVM.GCDrillConfig.IsDarkMode);

            if (result == true)
            {
                foreach (StandardValue stdVal in listVal)
                {
                    stdValCollection.Remove(stdVal);
                }

                // Remaining rows are renumbered from 1, which closes the gaps left by the removed
                // ids.
                int renumberId = 0;
                foreach (StandardValue stdVal in stdValCollection)
                {
                    renumberId++;
                    stdVal.val_id = renumberId;
                }
            }
        }


        private void StandardTable_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // Always reports Copy so the grid accepts the drop, matching the effect used when the
            // drag starts.
            e.Effects = System.Windows.DragDropEffects.Copy;
        }


        /// <summary>
        /// Copies the dragged TextBlock's text into the cell under the drop point. The hit test
        /// finds the deepest visual at that point, and the loop walks up its parents to the first
        /// TextBlock. If nothing is hit, or no TextBlock lies above the hit, nothing changes.
        /// </summary>
        private void StandardTable_Drop(object sender, System.Windows.DragEventArgs e)
        {
            TextBlock tbForDrag = e.Data.GetData(typeof(TextBlock)) as TextBlock;
            // Only a table cell's text is taken; anything else dropped on the table is ignored.
            if (tbForDrag == null) return;

            // The position is taken relative to the sender but hit-tested against
            // StandardTableDataGrid, so the two only line up when this handler is attached to that
            // grid.
            Point point = e.GetPosition((UIElement)sender);
            HitTestResult result = VisualTreeHelper.HitTest(StandardTableDataGrid, point);

            if (result != null)
            {
                DependencyObject obj = result.VisualHit;

                while (obj != null)
                {
                    if (obj is TextBlock)
                    {
                        TextBlock tbForDrop = obj as TextBlock;
                        tbForDrop.Text = tbForDrag.Text;
                        break;
                    }
                    else
                    {
                        obj = VisualTreeHelper.GetParent(obj);
                    }
                }
            }
        }


        /// <summary>
        /// Starts a copy drag of the current cell's content element. The current item's index gives
        /// its row container, and the current column's GetCellContent for that row becomes the drag
        /// data, which the drop handler reads back as a TextBlock.
        /// </summary>
        private void StandardTableStartDrag_Click(object sender, RoutedEventArgs e)
        {
            int selectedColumn = StandardTableDataGrid.CurrentCell.Column.DisplayIndex;
            int selectedRow = StandardTableDataGrid.Items.IndexOf(StandardTableDataGrid.CurrentItem);

            DataGridRow selectedRowData =
                    StandardTableDataGrid.ItemContainerGenerator.ContainerFromIndex(selectedRow) as DataGridRow;

            // DoDragDrop does not return until the drop completes or is cancelled.
            var dragData = DragDrop.DoDragDrop(
                    StandardTableDataGrid, StandardTableDataGrid.CurrentCell.Column.GetCellContent(selectedRowData), DragDropEffects.Copy);
        }

        private void SaveHoleStandardButton_Click(object sender, RoutedEventArgs e)
        {
            var result
                = GCDrillExpressCommonEvent.SaveConfirmDialobShow(this, "穴規格定義", 
                    0, EditSettingsVM.GCDrillConfig.IsDarkMode);

            // Saving goes ahead only when the confirmation dialog returns true.
            if (result == true)
            {
                // 穴規格定義、穴径定義ともに保存する          
                SaveEditSettingsViewModel();
            }
        }

        /// <summary>
        /// Commits the edits. SetHoleDefinitionStdName runs first, then the dirty flags of both the
        /// definition and the standard view models are reset. Both lists are copied into new List
        /// instances in GCSettings, so later adds or removes in the page's collections do not
        /// change the saved lists' membership.
        /// </summary>
        public void SaveEditSettingsViewModel()
        {
            EditSettingsVM.SetHoleDefinitionStdName();
            EditSettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();
            EditSettingsVM.HoleStandardVM.ResetPropertyIsDirty();

            EditSettingsVM.GCDrillGVal.GCSettings.HoleDefinition 
                = new List<DefineHole>(EditSettingsVM.HoleDefinitionVM.HoleDefinitionList);
            EditSettingsVM.GCDrillGVal.GCSettings.HoleStandardItems 
                = new List<StandardItem>(EditSettingsVM.HoleStandardVM.HoleStandardItems);

            string filePath = EditSettingsVM.GCDrillGVal.SettingFilePath;
            // The file is written only when SettingFilePath is not empty, but the completion
            // dialog below is shown either way.
            if(filePath != string.Empty)
                EditSettingsVM.GCDrillGVal.GCSettings.WriteSettings(filePath);

            GCDrillExpressCommonEvent.SaveCompletedDialogShow(this, "穴規格定義を保存しました",
                        EditSettingsVM.GCDrillConfig.IsDarkMode);
        }
    }
}
