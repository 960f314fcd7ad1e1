using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace QuaraRia.Views
{
    /// <summary>
    /// MainView.xaml の相互作用ロジック
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// Used to enable or disable the host application's main window, making this window behave
        /// modally towards it while it is open.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        public extern static bool EnableWindow(IntPtr hWnd, bool bEnable);


        private ViewModels.DrillExpressSettingsViewModel SettingsVM = new ViewModels.DrillExpressSettingsViewModel();

        // 設定ファイルパス
        private string ConfigFilePath = Models.GCDrillExpressGetFilePath.GetConfigFailePath();

        //Mastercamのウィンドウハンドル取得
        IntPtr iPtrMcamHndl = Mastercam.Support.UI.MastercamWindow.GetHandle().Handle;

        public MainView()
        {
            InitializeComponent();
            // The configuration must be loaded before SwitchTheme, because the dark-mode flag
            // comes from it.
            SettingsVM.GCDrillConfig = new ViewModels.GCDrillExpressConfig(ConfigFilePath);

            GCDrillExpressCommonEvent.SwitchTheme(this, SettingsVM.GCDrillConfig.IsDarkMode);
            Uri topPageUri = new Uri("/QuaraRia;component/Views/TopPage.xaml", UriKind.Relative);
            MainFrame.Source = topPageUri;
        }

        #region コンストラクタ(直接指定してページを表示したいとき)
        /// <summary>
        /// コンストラクタ(直接指定してページを表示したいとき)
        /// </summary>
        /// <param name="page"></param>
        public MainView(Page page)
        {
            InitializeComponent();
            SettingsVM.GCDrillConfig = new ViewModels.GCDrillExpressConfig(ConfigFilePath);

            GCDrillExpressCommonEvent.SwitchTheme(this, SettingsVM.GCDrillConfig.IsDarkMode);
            // A window for one page (sort rules, tool change, step reference) does not create toolpaths.
            EnterButton.Visibility = Visibility.Collapsed;
            MainFrame.Navigate(page);
        }
        #endregion
        #region 完了ボタン
        /// <summary>
        /// 完了ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EnterBotton_Click(object sender, RoutedEventArgs e)
        {
            // The toolpath is created from the saved JSON before the created file is opened, so
            // the open step sees the new output.
            QuaraRia.ExternCppAPI.GCDrillExternCppAPI.CreateToolPathfromJson();

            QuaraRia.ExternCppAPI.GCDrillExternCppAPI.OpenCreatedToolPathFile();

            base.Close();
            EnableWindow(iPtrMcamHndl,true);
        }
        #endregion
        #region タイトルバー
        /// <summary>
        /// ウィンドウ移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => DragMove();

        /// <summary>
        /// 最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {

            // The size and position are saved before minimising, because the thumbnail is sized
            // and placed from these values once the window is minimised. The window sets no
            // Width or Height, so its actual size is taken.
            originalWidth = ActualWidth;
            originalHeight = ActualHeight;
            originalPointLeft = Left;
            originalPointTop = Top;

            // A negative position, such as a window dragged partly off-screen, is clamped to 20 so
            // the thumbnail stays visible.
            if (originalPointLeft < 0)
                originalPointLeft = 20;
            if (originalPointTop < 0)
                originalPointTop = 20;

            // ウィンドウを画像に変換
            bitmap = CaptureWindow(this);
            image = new Image { Source = bitmap };

            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 元のサイズに戻す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MaxmizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Re-enables the host window after closing, since it was disabled while this window
            // was in the normal state.
            base.Close();
            EnableWindow(iPtrMcamHndl,true);
        }

        public static Window FindParentWindow(DependencyObject child)
        {
            // Returns null when the element is not in a window's visual tree. Callers then fail
            // when reading the window's Content.
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is Window))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as Window;
        }
        #endregion

        #region サムネイル作成
        /// <summary>
        /// タスクバーのウィンドウ状態に変化があるたびに発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainView_StateChanged(object sender, EventArgs e)
        {
            // While minimised, the host is re-enabled so the user can work in it. Restoring
            // disables it again and clears any geometry selected meanwhile.
            if (this.WindowState == WindowState.Minimized)
            {
                EnableWindow(iPtrMcamHndl, true);
                ShowThumbnail();
            }
            else
            {
                EnableWindow(iPtrMcamHndl, false);
                HideThumbnail();
                Mastercam.IO.SelectionManager.UnselectAllGeometry();
            }
        }

        #region メンバ変数定義
        private Window thumbnailWindow;
        private double originalWidth;
        private double originalHeight;
        private double originalPointLeft;
        private double originalPointTop;

        private BitmapSource bitmap; // 画像データを保持する変数
        private Image image; // Imageコントロールを保持する変数
        #endregion

        #region サムネイル表示
        /// <summary>
        /// サムネイル(ウィンドウ最小化時)を表示
        /// </summary>
        private void ShowThumbnail()
        {
            // The thumbnail is one eighth of the saved size. Example: 800x600 gives 100x75. It is
            // rebuilt on every minimise and reuses the same Image control.
            thumbnailWindow = new Window
            {
                Content = image,
                Width = originalWidth * 0.125,
                Height = originalHeight * 0.125,
                Topmost = false,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = new SolidColorBrush(Colors.LightGray),
                ShowInTaskbar = false, // タスクバーに表示しない
                Owner = this
            };

            thumbnailWindow.MouseLeftButtonDown += ThumbnailWindow_MouseLeftButtonDown;
            thumbnailWindow.Left = originalPointLeft;
            thumbnailWindow.Top = originalPointTop;

            // Sets the native owner to the host window so the thumbnail stays above it and is not
            // hidden when the host gains focus.
            WindowInteropHelper helper = new WindowInteropHelper(thumbnailWindow);
            helper.Owner = iPtrMcamHndl;

            thumbnailWindow.Show();
        }

        /// <summary>
        /// サムネイル非表示
        /// </summary>
        private void HideThumbnail()
        {
            // Closed, and its image let go, so a later thumbnail can show the same image.
            if (thumbnailWindow != null)
            {
                thumbnailWindow.Content = null;
                thumbnailWindow.Close();
                thumbnailWindow = null;
            }
        }

        /// <summary>
        /// サムネイル画像作成
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        private BitmapSource CaptureWindow(Window window)
        {
            // ウィンドウ全体を画像に変換
            int width = (int)window.ActualWidth;
            int height = (int)window.ActualHeight;

            // The bitmap is rendered at 96 DPI with Actual size in device-independent units, so
            // the pixel size equals the logical size on high-DPI screens.
            int dpiX = 96;
            int dpiY = 96;

            var bitmapSource = new RenderTargetBitmap(width, height, dpiX, dpiY, PixelFormats.Pbgra32);

            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                var visualBrush = new VisualBrush(window);
                // The window is drawn through a VisualBrush into a separate visual. This renders
                // the window at the origin regardless of its screen offset.
                drawingContext.DrawRectangle(visualBrush, null, new Rect(new System.Windows.Point(), new System.Windows.Size(width, height)));
            }

            bitmapSource.Render(drawingVisual);
            return bitmapSource;
        }
        #endregion

        #region サムネイルがクリックされた時の処理
        /// <summary>
        /// サムネイルがクリックされた時の処理（ウィンドウ復元）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThumbnailWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Restoring triggers StateChanged, which already closes the thumbnail and disables the
            // host. The explicit HideThumbnail call here then finds no thumbnail.
            WindowState = WindowState.Normal;
            HideThumbnail();
        }
        #endregion

        #endregion
    }
}
