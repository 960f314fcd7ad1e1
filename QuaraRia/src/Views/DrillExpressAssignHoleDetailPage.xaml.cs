/*
 * Shows the detail of one hole group and lets the user edit it. The constructor draws a scaled
 * side view of the first hole geometry's steps and lists the same steps as radio buttons. Picking
 * a step, either from the list or by clicking its polygon, opens that step's tool page in the
 * inner frame and shows only that step's highlight border. The highlight borders are kept in
 * SelectedStepBorderList and matched by names that end in the step number. Moving to another
 * group, reassigning the definition or changing the tool plane each navigate to a new instance of
 * this page built from the updated view models.
 */
using Mastercam.IO;
using Mastercam.IO.Interop;
using QuaraRia.Models;
using QuaraRia.ViewModels;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuaraRia.Views
{
    /// <summary>
    /// DrillExpressAssignHoleDetailPage.xaml 的互動邏輯
    /// </summary>
    public partial class DrillExpressAssignHoleDetailPage : Page
    {
        /// <summary>
        /// Taken from the settings config in the constructor and passed on to the step tool page so
        /// it uses the same theme.
        /// </summary>
        public bool IsDarkMode { set; get; }
        /// <summary>
        /// The initial values of these three view model fields are replaced by the constructor
        /// arguments.
        /// </summary>
        private DrillExpressSettingsViewModel SettingsVM = new DrillExpressSettingsViewModel();
        private DrillExpressExecOperationsViewModel ExecOperationVM = new DrillExpressExecOperationsViewModel();
        private HoleGroupAssignViewModel HoleAssignVM = new HoleGroupAssignViewModel();
        //底圖深孔選取畫面
        private List<Border> SelectedStepBorderList = new List<Border>();

        public DrillExpressAssignHoleDetailPage(DrillExpressSettingsViewModel deSettingsVM, DrillExpressExecOperationsViewModel deExecOpVM,HoleGroupAssignViewModel hlAssignVM)
        {
            this.InitializeComponent();
            SettingsVM = deSettingsVM;
            ExecOperationVM = deExecOpVM;
            // The field must be set before DrawingHolePreview runs, because each step polygon
            // binds its fill to this field rather than to the argument.
            HoleAssignVM = hlAssignVM;
            IsDarkMode = SettingsVM.GCDrillConfig.IsDarkMode;

            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);
            DrawingHolePreview(HoleAssignVM);
            // Only the first hole geometry's steps are listed and drawn, so the group needs at
            // least one geometry with at least one step.
            this.HoleStepListItemsControl.ItemsSource = HoleAssignVM.HoleGeometries[0].HoleSteps;//孔群加工細部資訊
            this.DataContext = HoleAssignVM;
        }
        //回推前一個畫面
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {

            ExecOperationVM.IsChangeSelected = ExecOperationVM.IsChangeSelected;
            DrillExpressAssignHoleDefinitionPage targetpage = new DrillExpressAssignHoleDefinitionPage(SettingsVM, ExecOperationVM);
            this.NavigationService.Navigate(targetpage);
        }
        //孔群深度選擇
        private void HoleStepInfoRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rbHoleStep = (RadioButton)sender;
            // Each radio button's DataContext is the step item that the ItemsControl generated it
            // for.
            HoleStepInfoAssign selectStep = (HoleStepInfoAssign)rbHoleStep.DataContext;

            // A new step page is built on every check, so the frame always shows the tool data of
            // the step just picked.
            DrillExpressAssignStepOpToolsPage targetpage = new DrillExpressAssignStepOpToolsPage(ExecOperationVM, HoleAssignVM, selectStep, IsDarkMode);
            this.HoleStepOperationFrame.Navigate(targetpage);
            //顯示步驟編輯頁面
            this.HoleStepOperationFrame.Visibility = Visibility.Visible;
            this.DrillIconImageSoure.Visibility = Visibility.Collapsed;
            this.StepSelectMessageTextBlock.Visibility = Visibility.Collapsed;

            // Shows the highlight border of the picked step and hides the rest; Hidden rather than
            // Collapsed keeps each border's space, so the stacked borders stay in line with their
            // steps.
            foreach (Border selecetedBorderStep in SelectedStepBorderList)
            {
                if (selecetedBorderStep.Name == "HolePreviewSelectedStepBorder" + selectStep.Step.ToString())
                    selecetedBorderStep.Visibility = Visibility.Visible;
                else
                    selecetedBorderStep.Visibility = Visibility.Hidden;
            }
        }
        //上下孔群按鈕
        private void MoveHoleGroupButton_Click(object sender, RoutedEventArgs e)
        {
            int groupAssignId = HoleAssignVM.GroupId;
            int assignCount = ExecOperationVM.HoleGrpCount;
            int nextGroupAssignId = 0;
            Button clickButton = (Button)sender;


            // Group ids wrap around the range 1 to HoleGrpCount: with 5 groups, Previous from
            // group 1 goes to 5 and Next from group 5 goes to 1.
            if (clickButton.Name == "PreHoleGroupButton")
            {
                if (groupAssignId == 1)
                    nextGroupAssignId = assignCount;
                else
                    nextGroupAssignId = groupAssignId - 1;
            }
            else if (clickButton.Name == "NextHoleGroupButton")
            {
                if (groupAssignId == assignCount)
                    nextGroupAssignId = 1;
                else
                    nextGroupAssignId = groupAssignId + 1;
            }
            HoleGroupAssignViewModel searchAssignVM = new HoleGroupAssignViewModel();
            // Walks the assignment tree from solid to plane to hole list to find the view model
            // whose GroupId is the target id.
            foreach (HoleGroupAssignSolidViewModel spVM in ExecOperationVM.HoleGrp_AssignTree)
            {
                foreach (HoleGroupAssignPlaneViewModel pVM in spVM.SldPlaneList)
                {
                    foreach (HoleGroupAssignViewModel holeAssignVM in pVM.PlaneHoleList)
                    {
                        if (holeAssignVM.GroupId == nextGroupAssignId)
                        {
                            searchAssignVM = holeAssignVM;
                            break;
                        }
                    }
                }
            }
            DrillExpressAssignHoleDetailPage targetpage = new DrillExpressAssignHoleDetailPage(SettingsVM, ExecOperationVM, searchAssignVM);
            this.NavigationService.Navigate(targetpage); //jump to page
        }
        private void DrawingHolePreview(HoleGroupAssignViewModel hlAssignVM)
        {
            // The hole depth is the top Z minus the bottom Z of the first geometry.
            double dHoleDepth = hlAssignVM.HoleGeometries[0].HoleTop_vz - hlAssignVM.HoleGeometries[0].HoleBtm_vz;
            //底圖等比例之參考值
            double dDepthRate = 168 / dHoleDepth;
            // The top diameter of the first step is used as the widest size of the hole.
            double dMaxHoleDiam = hlAssignVM.HoleGeometries[0].HoleSteps[0].DiamTop;
            // 底圖等比例之參考值 192=200(孔徑)-4(line)*2
            double dDiamRate = 192 / dMaxHoleDiam;
            // Takes the smaller rate so both depth and width fit the box. For example, depth 20
            // and diameter 10 give rates of 8.4 and 19.2, so 8.4 is used.
            double dPreviewRate = dDiamRate > dDepthRate ? dDepthRate : dDiamRate;

            // Fills the rest of the 184-pixel height under the hole. With the 8.4 rate in the
            // example above, this is 184 − 20 × 8.4 = 16 pixels.
            HolePreviewBottomVoidBorder.Height = 184 - dHoleDepth * dPreviewRate;
            SelectedStepBorderList = new List<Border>();
            //顯示細節檢視孔圖
            foreach (HoleStepInfoAssign holeStep in hlAssignVM.HoleGeometries[0].HoleSteps)
            {
                //產生孔圖, 深度等比例之深度畫素
                double dStepPixel = holeStep.StepDepth * dPreviewRate;

                // Each step adds a polygon and a line to one stack panel and a border to another,
                // so both panels stack in step order.
                DrawingHolePreviewStepPolygon(holeStep, dPreviewRate);
                DrawingHolePreviewStepLine(dStepPixel);
                DrawingHolePreviewSelectedBorder(holeStep, dStepPixel);
            }
        }
        private void DrawingHolePreviewStepPolygon(HoleStepInfoAssign hlStep, double dPreviewRate)
        {
            Polygon polyHoleStep = new Polygon();
            // The step number in the name is read back by the mouse handler to find the matching
            // list item.
            polyHoleStep.Name = "HolePreviewStepPolygon" + hlStep.Step.ToString();
            polyHoleStep.Style = (Style)this.FindResource("HolePreviewDetailStepPolygonStyle");
            polyHoleStep.Points = HolePreviewModel.SetHolePreviewPolygonPointCollection(hlStep, dPreviewRate);
            // Binds the fill to DefHoleColor through the converter, so a change of the group's
            // color recolors every step polygon.
            Binding solidBinding = new Binding("DefHoleColor");
            solidBinding.Source = HoleAssignVM;
            solidBinding.Converter = new IntToSolidColorBrushConverter();
            BindingOperations.SetBinding(polyHoleStep, Polygon.FillProperty, solidBinding);
            HolePreviewStepShapeStackPanel.Children.Add(polyHoleStep);
        }
        private void DrawingHolePreviewStepLine(double stepPixel)
        {
            Line holeStepLine = new Line();
            holeStepLine.X1 = 0;
            // The line spans 240 pixels at the top of its own element and marks the start of the
            // step in the stack.
            holeStepLine.X2 = 240;
            holeStepLine.Y1 = holeStepLine.Y2 = 0;
            holeStepLine.Style = (Style)this.FindResource("HolePreviewStepSolidDashedLineStyle");
            HolePreviewStepShapeStackPanel.Children.Add(holeStepLine);
        }
        private void DrawingHolePreviewSelectedBorder(HoleStepInfoAssign hlStep, double stepPixel)
        {
            //選擇孔設定-邊框
            Border holeSelectedStepBorder = new Border();
            holeSelectedStepBorder.Name = "HolePreviewSelectedStepBorder" + hlStep.Step.ToString();
            // The border spans the step's scaled depth, so the borders stacked in their own panel
            // follow the same heights as the steps.
            holeSelectedStepBorder.Height = stepPixel;
            holeSelectedStepBorder.Style = (Style)this.FindResource("HolePreviewSelectedStepBorderStyle");
            HolePreviewStepSelectedStackPanel.Children.Add(holeSelectedStepBorder);

            SelectedStepBorderList.Add(holeSelectedStepBorder);
        }
        //點選孔深圖
        private void HolePreviewStepPolygon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Polygon polySender = (Polygon)sender;
            // Example: the name "HolePreviewStepPolygon3" gives "3", so step 3 maps to list index
            // 2. This assumes steps are numbered from 1 in list order.
            string strStepName = polySender.Name.Replace("HolePreviewStepPolygon", "");
            int targetStep = System.Convert.ToInt32(strStepName);
            int radioButtonItemIndex = targetStep - 1;

            foreach (Border selecetedBorderStep in SelectedStepBorderList)
            {
                if (selecetedBorderStep.Name == "HolePreviewSelectedStepBorder" + strStepName)
                    selecetedBorderStep.Visibility = Visibility.Visible;
                else
                    selecetedBorderStep.Visibility = Visibility.Hidden;
            }
            //Find pair of the selcted step.
            ItemsControl myItemsControl = HoleStepListItemsControl;
            // ContainerFromIndex returns null when the item's container has not been generated, so
            // both lookups are checked before use.
            ContentPresenter targetContentPresenter = myItemsControl.ItemContainerGenerator.ContainerFromIndex(radioButtonItemIndex) as ContentPresenter;
            if (targetContentPresenter != null)
            {
                RadioButton targetRadioButton = VisualTreeHelperWrapper.FindVisualChild<RadioButton>(targetContentPresenter);
                if (targetRadioButton != null)
                {
                    // Setting IsChecked raises the radio button's Checked event, which opens the
                    // step page the same way a click on the list does.
                    targetRadioButton.IsChecked = true;
                }
            }

        }
        //孔群分配修改
        private void HoleGroupNominateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbCompareHoleGroup = (ComboBox)sender;
            HoleGroupAssignViewModel selectedAssignPattern = (HoleGroupAssignViewModel)cbCompareHoleGroup.SelectedItem;
            // Edit stays disabled while the chosen pattern is the current assignment, or while
            // nothing is selected (SelectedItem is null when the selection is cleared).
            if (selectedAssignPattern == null || selectedAssignPattern.AssignId == HoleAssignVM.AssignId)
            {
                HoleGroupAssignEditButton.IsEnabled = false;
            }
            else
            {
                HoleGroupAssignEditButton.IsEnabled = true;
            }
        }

        private void HoleGroupAssignEditButton_Click(object sender, RoutedEventArgs e)
        {
            Button editButton = (Button)sender;
            // Adds a see-through overlay to the parent window's root Grid while the dialog is
            // open; the overlay is removed after ShowDialog returns, whatever the result.
            Window findParentWindow = MainView.FindParentWindow(this);
            //透明框
            Border hideBorder = new Border();
            hideBorder.Style = (Style)this.FindResource("GeneralDialogOverlayBorderStyle");
            Grid childGrid = (Grid)findParentWindow.Content;
            childGrid.Children.Add(hideBorder);
            //按鈕跳出對話框
            DialogChangeAssignHoleDefinition changeAssignHoleDefinitionDialog = new DialogChangeAssignHoleDefinition(HoleAssignVM, SettingsVM.GCDrillConfig.IsDarkMode);
            changeAssignHoleDefinitionDialog.Owner = findParentWindow;
            // The button's top-left corner relative to this page. The dialog is placed 4 pixels
            // right of the button and 30 pixels below the button's top. For example, window Left
            // 100, button X 50 and width 80 give a dialog Left of 234.
            Point findBtnArea = editButton.TransformToAncestor(this).Transform(new Point(0, 0));//按鈕與page(this)的左上方的數值
            double pointX = findBtnArea.X;
            double pointY = findBtnArea.Y;
            double windowX = findParentWindow.Left;
            double windowY = findParentWindow.Top;
            double btnWidth = editButton.ActualWidth;
            double btnHeight = editButton.ActualHeight;
            changeAssignHoleDefinitionDialog.Left = windowX + pointX + btnWidth + 4;
            changeAssignHoleDefinitionDialog.Top = windowY + pointY + 30;
            // ShowDialog blocks until the dialog closes; only a true result applies the new
            // definition.
            if (changeAssignHoleDefinitionDialog.ShowDialog() == true)
            {
                HoleGroupAssignViewModel newAssignVM = changeAssignHoleDefinitionDialog.HoleAssignVM;
                // The new definition is marked as a manual single-definition assignment and keeps
                // the current group's selection and checkbox states.
                newAssignVM.HoleAssignMode = EnumHoleAssignMode.Manual;
                newAssignVM.IsMultiDef = false;
                newAssignVM.IsChangeSelected = HoleAssignVM.IsChangeSelected;
                newAssignVM.IsCheckboxChecked = HoleAssignVM.IsCheckboxChecked;
                //初始數值
                HoleAssignVM = newAssignVM;
                //存入結構中
                ExecOperationVM.HoleGroupAssignChange(HoleAssignVM);
                ExecOperationVM.SortHoleGroupAssign();
                //跳轉頁面
                DrillExpressAssignHoleDetailPage targetpage = new DrillExpressAssignHoleDetailPage(SettingsVM, ExecOperationVM, HoleAssignVM);
                this.NavigationService.Navigate(targetpage);
            }
            childGrid.Children.Remove(hideBorder);
        }
        //修改ToolPlane孔群快速命名
        private void ChangeToolPlaneButton_Click(object sender, RoutedEventArgs e)
        {
            Button editButton = (Button)sender;
            Window findParentWindow = MainView.FindParentWindow(this);
            //透明框
            Border hideBorder = new Border();
            hideBorder.Style = (Style)this.FindResource("GeneralDialogOverlayBorderStyle");
            Grid childGrid = (Grid)findParentWindow.Content;
            childGrid.Children.Add(hideBorder);
            //按鈕跳出對話框
            DialogChangeAssignToolPlane changeAssignToolPlaneDialog = new DialogChangeAssignToolPlane(HoleAssignVM, SettingsVM.GCDrillConfig.IsDarkMode);
            changeAssignToolPlaneDialog.Owner = findParentWindow;
            Point findBtnArea = editButton.TransformToAncestor(this).Transform(new Point(0, 0));//按鈕與page(this)的左上方的數值
            double pointX = findBtnArea.X;
            double pointY = findBtnArea.Y;
            double windowX = findParentWindow.Left;
            double windowY = findParentWindow.Top;
            double btnWidth = editButton.ActualWidth;
            double btnHeight = editButton.ActualHeight;
            changeAssignToolPlaneDialog.Left = windowX + pointX + btnWidth + 4;
            changeAssignToolPlaneDialog.Top = windowY + pointY + 30;
            if (changeAssignToolPlaneDialog.ShowDialog() == true)
            {
                //將原ToolPlane轉換到新ToolPlane上
                ToolPlaneInfo spTlPln = ExecOperationVM.TlPlaneList.ToolPlanes.FirstOrDefault(TlPln => TlPln.holeplane == HoleAssignVM.HolePlane);
                ToolPlaneInfo tatTlPln = changeAssignToolPlaneDialog.SelectToolPlane;
                HoleAssignOperationModel.ChangeToolPlaneConvertHoleCoordinates(spTlPln, tatTlPln, HoleAssignVM);
                //修改結構中的ToolPlane
                ExecOperationVM.HoleGroupToolPlaneChange(HoleAssignVM, tatTlPln, ExecOperationVM.TlPlaneList);

                DrillExpressAssignHoleDetailPage targetpage = new DrillExpressAssignHoleDetailPage(SettingsVM, ExecOperationVM, HoleAssignVM);
                this.NavigationService.Navigate(targetpage);
            }
            childGrid.Children.Remove(hideBorder);
        }
        private void HoleSelectRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Only the radio button named HoleGeometryRadioButton fills the fit data from its
            // geometry and the group color; any other sender passes the newly constructed default
            // object.
            HoleFitFaceCLI pFitCLI = new HoleFitFaceCLI();
            RadioButton rbHoleCoordinates = (RadioButton)sender;
            HoleGeometryAssign hlGeometry = new HoleGeometryAssign();
            //孔徑
            if (rbHoleCoordinates.Name == "HoleGeometryRadioButton")
            {
                hlGeometry = rbHoleCoordinates.DataContext as HoleGeometryAssign;
                pFitCLI = HoleGeometryAssign.ConvertHoleGeometryAssignToCLI(HoleAssignVM.DefHoleColor, 0.25, hlGeometry);
            }
            HoleFitFaceCLI.HoleGeometryFitCLI(pFitCLI);
            // Repaints the graphics after the fit. The database is then marked unchanged unless
            // CylinderColorChanged is set.
            GraphicsManager.Repaint();
            if (!ExecOperationVM.CylinderColorChanged)
            GlobalFunctionCLI.SetDBUnchangedCLI();
        }
    }
}
