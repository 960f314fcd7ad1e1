/*
 * Shared WPF helpers for the DrillExpress pages. They swap the light and dark theme dictionaries,
 * filter and intercept text box input, and move focus away on Enter or Escape. They also show
 * modal dialogs centred on the page's host window: each dialog helper builds its window, finds the
 * host through MainView.FindParentWindow, places the dialog with SetDialogCenterWindow and blocks
 * in ShowDialog. The larger dialogs first add a dimming Border to the host window's root Grid and
 * remove it after ShowDialog returns, so the host's Content must be a Grid and the page must
 * resolve GeneralDialogOverlayBorderStyle. Other helpers clear radio buttons in item containers
 * and scroll a list while something is dragged near its edges.
 */
using QuaraRia.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace QuaraRia.Views
{
    public partial class GCDrillExpressCommonEvent : ResourceDictionary
    {
        #region テーマ色切り替え
        /// <summary>
        /// テーマ色切り替え
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="CurrentPage"></param>
        /// <param name="IsDarkMode"></param>
        public static void SwitchTheme<T>(T CurrentPage, bool IsDarkMode) where T : FrameworkElement
        {
            // Only the style dictionary merged directly into the element's resources is searched,
            // because the theme dictionaries are nested inside it; an element without that style
            // gets no theme and the method returns at once.
            var NowStyle = CurrentPage.Resources.MergedDictionaries.
                    FirstOrDefault(d => d.Source.OriginalString.Contains(@"/QuaraRia;component/Styles/DrillExpressStyle.xaml"));

            if (NowStyle == null)
            {
                return;
            }

            // Light mode: the dark dictionary is taken out of the style, and the light one is
            // added only when it is not already there, so repeated calls keep a single light entry
            // inside the style.
            if (IsDarkMode == false)
            {
                var oldTheme = NowStyle.MergedDictionaries.FirstOrDefault(
                        d => d.Source.OriginalString.Contains(@"/QuaraRia;component/Themes/DrillExpressDarkMode.xaml"));
                if (oldTheme != null)
                {
                    NowStyle.MergedDictionaries.Remove(oldTheme);
                }

                var newTheme = NowStyle.MergedDictionaries.FirstOrDefault(
                        d => d.Source.OriginalString.Contains(@"/QuaraRia;component/Themes/DrillExpressLightMode.xaml"));
                if (newTheme == null)
                {
                    NowStyle.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(@"/QuaraRia;component/Themes/DrillExpressLightMode.xaml", UriKind.Relative) });
                }

                // The light dictionary is also merged into the element's own resources after the
                // style, and later merged dictionaries win on lookup. Unlike the style, this add
                // has no presence check, so each call appends another copy at the end.
                CurrentPage.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(@"/QuaraRia;component/Themes/DrillExpressLightMode.xaml", UriKind.Relative) });

            }
            else
            {
                // Dark mode mirrors the light branch with the two dictionaries swapped.
                var oldTheme = NowStyle.MergedDictionaries.FirstOrDefault(
                        d => d.Source.OriginalString.Contains(@"/QuaraRia;component/Themes/DrillExpressLightMode.xaml"));
                if (oldTheme != null)
                {
                    NowStyle.MergedDictionaries.Remove(oldTheme);
                }

                var newTheme = NowStyle.MergedDictionaries.FirstOrDefault(
                        d => d.Source.OriginalString.Contains(@"/QuaraRia;component/Themes/DrillExpressDarkMode.xaml"));
                if (newTheme == null)
                {
                    NowStyle.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(@"/QuaraRia;component/Themes/DrillExpressDarkMode.xaml", UriKind.Relative) });
                }
                CurrentPage.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(@"/QuaraRia;component/Themes/DrillExpressDarkMode.xaml", UriKind.Relative) });

            }
            // A redraw and a synchronous layout pass make the swapped brushes show at once rather
            // than on the next layout.
            CurrentPage.InvalidateVisual();
            CurrentPage.UpdateLayout();
        }
        #endregion

        #region 入力制限
        /// <summary>
        /// INT型入力制限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void NumericIntText_PreviewTextInput(object sender, TextCompositionEventArgs e) => e.Handled = !new Regex("[0-9]").IsMatch(e.Text);

        /// <summary>
        /// 小数型入力制限
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void NumericDoubleText_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The whole text as it would become is checked, so a second decimal point is refused.
            TextBox textBox = (TextBox)sender;
            // The selection is replaced by the typed text at the caret, as the box itself would
            // do, so the check sees the final text rather than the keystroke alone.
            string newText = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
            // Example: text "1.5" with the caret at the end and "." typed gives "1.5.", which
            // fails the pattern and is refused; "3." and an empty text pass, since both digit runs
            // may be empty, but a leading "-" never does.
            e.Handled = !new Regex(@"^[0-9]*(\.[0-9]*)?$").IsMatch(newText);
        }

        /// <summary>
        /// ペースト入力禁止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void NumericText_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the Paste command is stopped; typed text still goes through the preview text
            // filters, and copy, cut and other commands are left alone.
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Enter押下時のフォーカスアウト実行
        /// <summary>
        /// フォーカスクリア
        /// </summary>
        /// <param name="control"></param>
        public static void BreakFocus(Control control)
        {
            // 設定１：コントロールを含まない最も近い祖先UIElement
            // 設定２：Focusable==true
            for (DependencyObject d = control.Parent; d != null; d = VisualTreeHelper.GetParent(d))
            {
                // The walk starts at the logical parent and then follows visual parents; the first
                // focusable UIElement other than the control takes keyboard focus. When no
                // ancestor is focusable, the loop ends at the root and focus stays where it was.
                if (d is UIElement uie && uie.Focusable && uie != control)
                {
                    if (uie is Window) { ((Window)uie).Focus(); return; }
                    uie.Focus();
                    return;
                }
            }
        }
        #endregion

        #region テキストボックス押下イベント
        /// <summary>
        /// Non-TextBox senders are ignored; for a text box, focus moves to the nearest focusable
        /// ancestor through BreakFocus, and the typed text is kept as it stands.
        /// </summary>
        public void OnTextBoxKeyDown_ClearFocus(object sender, KeyEventArgs e)
        {
            // Enter または ESC が押された場合のみ実行
            if (e.Key != Key.Return && e.Key != Key.Escape)
            {
                return;
            }
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
            BreakFocus(textBox);
        }

        /// <summary>
        /// 全テキストボックス共通のCtrl+V, Ctrl+Cを実施するイベント
        /// 本イベント処理を入れるとWindows共通のShift+Deleteがエラーとなってしまうため
        /// 自主的にCtrl+Cのみを有効化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GeneralTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            // The modifier test is an exact match, so Ctrl+Shift+C or Ctrl+Alt+V fall through to
            // the text box's own key handling.
            if (e.Key == Key.C && (e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                //Ctrl+Cが押された
                Clipboard.SetText(textBox.SelectedText);
                // Marking the key handled stops the text box's built-in copy binding from also
                // running for the same keystroke.
                e.Handled = true;
            }
            else if (e.Key == Key.V && (e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                // Pastes through the Paste command, so read-only, the maximum length and the
                // numeric boxes' paste block hold as for the built-in Ctrl+V.
                ApplicationCommands.Paste.Execute(null, textBox);
                // Handled here so the built-in Ctrl+V binding does not paste a second time after
                // the command has run.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Command-level counterpart: Copy puts the selection on the clipboard, and Paste writes
        /// clipboard text straight into SelectedText instead of running the text box's own paste.
        /// </summary>
        private void GeneralTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (e.Command == ApplicationCommands.Copy)
            {
                Clipboard.SetText(textBox.SelectedText);
                e.Handled = true;
            }
            else if (e.Command == ApplicationCommands.Paste)
            {
                textBox.SelectedText = Clipboard.GetText();
                e.Handled = true;
            }
        }
        #endregion

        #region データ保存確認ダイアログ
        /// <summary>
        /// 保存確認ダイアログを表示しOKかNGかを返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="page"></param>
        /// <param name="saveContent"></param>
        /// <param name="dlgMode">0:JSON 1:エクセル</param>
        /// <returns></returns>
        public static bool? SaveConfirmDialobShow<T>(T page, string saveContent, int dlgMode, bool IsDarkMode) where T : Page
        {
            // dlgMode is passed through to the dialog unchanged; the page supplies the overlay
            // style.
            DialogSaveConfirmWindow dlg = new DialogSaveConfirmWindow(saveContent, dlgMode, IsDarkMode);
            Border overlayBorder = new Border
            {
                Style = (Style)page.FindResource("GeneralDialogOverlayBorderStyle")
            };

            // The host window is found by walking visual parents; its Content is cast to Grid, so
            // a host whose root is another panel throws InvalidCastException here.
            Window parentWindow = MainView.FindParentWindow(page);
            Grid mainGrid = (Grid)parentWindow.Content;
            // The overlay is added before ShowDialog blocks, so the host stays dimmed for the
            // whole time the dialog is open, and it is removed only once the dialog has closed.
            mainGrid.Children.Add(overlayBorder);
            SetDialogCenterWindow(parentWindow, ref dlg);
            // ShowDialog returns the dialog's DialogResult: true or false when the dialog sets it,
            // null when it closes without one.
            bool? dialogResult = dlg.ShowDialog();
            mainGrid.Children.Remove(overlayBorder);

            return dialogResult;
        }
        #endregion
        #region データ削除確認ダイアログ
        /// <summary>
        /// 削除確認ダイアログを表示しOKかNGかを返す
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="page"></param>
        /// <param name="deleteContent"></param>
        /// <param name="IsDarkMode"></param>
        /// <returns></returns>
        public static bool? DeleteConfirmDialobShow<T>(T page, string deleteContent, bool IsDarkMode) where T : Page
        {
            // Same overlay, centring and modal sequence as the save confirmation, without a mode
            // argument.
            DialogDeleteConfirmWindow dlg = new DialogDeleteConfirmWindow(deleteContent, IsDarkMode);
            Border overlayBorder = new Border
            {
                Style = (Style)page.FindResource("GeneralDialogOverlayBorderStyle")
            };

            Window parentWindow = MainView.FindParentWindow(page);
            Grid mainGrid = (Grid)parentWindow.Content;
            mainGrid.Children.Add(overlayBorder);
            SetDialogCenterWindow(parentWindow, ref dlg);
            bool? dialogResult = dlg.ShowDialog();
            mainGrid.Children.Remove(overlayBorder);

            return dialogResult;
        }
        #endregion

        #region メッセージボックス表示
        /// <summary>
        /// メッセージボックス表示
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="page">現在表示しているページ</param>
        /// <param name="title">ダイアログのタイトル</param>
        /// <param name="message">ダイアログに表示するメッセージ、差し込み可能</param>
        /// <returns></returns>
        public static MessageBoxResult DrillExpressMessageBoxShow<T>(T page, string title, string message, bool IsDarkMode) where T : Page
        {
            // The two-argument settings take the constructor defaults: OKCancel buttons labelled
            // OK and キャンセル, with an empty NG label.
            var messageBoxSettings = new MessageBoxSettings(title, message);
            DrillExpressMessageBoxWindow messageBox = new DrillExpressMessageBoxWindow(messageBoxSettings, IsDarkMode);
            Border overlayBorder = new Border
            {
                Style = (Style)page.FindResource("GeneralDialogOverlayBorderStyle")
            };

            Window parentWindow = MainView.FindParentWindow(page);
            Grid mainGrid = (Grid)parentWindow.Content;
            mainGrid.Children.Add(overlayBorder);
            SetDialogCenterWindow(parentWindow, ref messageBox);
            messageBox.ShowDialog();
            mainGrid.Children.Remove(overlayBorder);

            // The answer comes from the window's Result property, not from ShowDialog's return
            // value.
            return messageBox.Result;
        }

        /// <summary>
        /// サイドメッセージ表示用メソッド(保存or削除確認)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="page">現在表示しているページ</param>
        /// <returns></returns>
        public static MessageBoxResult SaveOrDeleteConfirmMessageBoxShow<T>(T page, bool IsDarkMode) where T : Page
        {
            var messageBoxSettings = new MessageBoxSettings(MessageBoxButton.YesNoCancel);    //ボタン構成を指定しクラスのインスタンス作成
            // The YesNoCancel defaults give the title 変更確認 and the buttons 保存, 変更を破棄 and キャンセル, so
            // the caller reads one of three results.
            DrillExpressMessageBoxWindow messageBox = new DrillExpressMessageBoxWindow(messageBoxSettings, IsDarkMode);
            Border overlayBorder = new Border
            {
                Style = (Style)page.FindResource("GeneralDialogOverlayBorderStyle")
            };

            Window parentWindow = MainView.FindParentWindow(page);
            Grid mainGrid = (Grid)parentWindow.Content;
            mainGrid.Children.Add(overlayBorder);
            SetDialogCenterWindow(parentWindow, ref messageBox);
            messageBox.ShowDialog();
            mainGrid.Children.Remove(overlayBorder);

            return messageBox.Result;
        }

        /// <summary>
        /// サイドメッセージ表示用メソッド(ページ移動、画面を閉じる)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="page">現在表示しているページ</param>
        /// <returns></returns>
        public static MessageBoxResult BackOrCancelConfirmMessageBoxShow<T>(T page, bool IsDarkMode) where T : Page
        {
            // The OKCancel defaults leave the OK label empty and label the NG button 変更を破棄.
            var messageBoxSettings = new MessageBoxSettings(MessageBoxButton.OKCancel);    //ボタン構成を指定しクラスのインスタンス作成
            DrillExpressMessageBoxWindow messageBox = new DrillExpressMessageBoxWindow(messageBoxSettings, IsDarkMode);
            Border overlayBorder = new Border
            {
                Style = (Style)page.FindResource("GeneralDialogOverlayBorderStyle")
            };

            Window parentWindow = MainView.FindParentWindow(page);
            Grid mainGrid = (Grid)parentWindow.Content;
            mainGrid.Children.Add(overlayBorder);
            SetDialogCenterWindow(parentWindow, ref messageBox);
            messageBox.ShowDialog();
            mainGrid.Children.Remove(overlayBorder);

            return messageBox.Result;
        }

        /// <summary>
        /// 保存成功時の小窓(3秒経過後自動で閉じる)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="page"></param>
        public static void SaveCompletedDialogShow<T>(T page,string msgText, bool IsDarkMode) where T : Page
        {
            // The OK defaults preset the title 保存; only the message text is replaced, and this
            // mini window gets no overlay.
            var messageBoxSettings = new MessageBoxSettings(MessageBoxButton.OK);
            //メッセージ作成
            messageBoxSettings.messageBoxText =  msgText;

            // The last argument is false here, while the error variants pass the caller's
            // IsVisLogButton.
            DrillExpressMessageBoxMiniWindow messageBoxMini = new DrillExpressMessageBoxMiniWindow(messageBoxSettings, IsDarkMode, false);
            Window parentWindow = MainView.FindParentWindow(page);
            SetDialogCenterWindow(parentWindow, ref messageBoxMini);
            messageBoxMini.ShowDialog();
        }

        /// <summary>
        /// エラー発生時の小窓(主にエラーの原因となったTextBoxを指摘してあげるときに使う)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="page"></param>
        public static void ErrorMessageDialogShow<T>(T page,string msgTitle, string msgText,bool IsDarkMode,bool IsVisLogButton) where T : Page
        {
            var messageBoxSettings = new MessageBoxSettings(MessageBoxButton.OK);
            //メッセージタイトル＆テキスト作成
            messageBoxSettings.messageBoxTitle = msgTitle;
            messageBoxSettings.messageBoxText = msgText;
            // Both constructors start messageBoxMode at 0; this error variant is the only helper
            // that sets it to 1.
            messageBoxSettings.messageBoxMode = 1;
            DrillExpressMessageBoxMiniWindow messageBoxMini = new DrillExpressMessageBoxMiniWindow(messageBoxSettings, IsDarkMode, IsVisLogButton);
            Window parentWindow = MainView.FindParentWindow(page);
            SetDialogCenterWindow(parentWindow, ref messageBoxMini);
            messageBoxMini.ShowDialog();
        }

        /// <summary>
        /// エラー発生時の小窓（エラーとなったやつを指摘してやらないといけないタイプ）
        /// メッセージ文字列は適度に長い文字列のときの四角い奴
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="page"></param>
        /// <param name="msgTitle"></param>
        /// <param name="msgText"></param>
        public static void ErrorMessageLongDialogShow<T>(T page, string msgTitle, string msgText, bool IsDarkMode, bool IsVisLogButton) where T : Page
        {
            // Unlike the other full message boxes, no overlay is added; the caller's title and
            // text replace the OK defaults.
            var messageBoxSettings = new MessageBoxSettings(MessageBoxButton.OK);
            //メッセージタイトル＆テキスト作成
            messageBoxSettings.messageBoxTitle = msgTitle;
            messageBoxSettings.messageBoxText = msgText;

            DrillExpressMessageBoxWindow messageBox = new DrillExpressMessageBoxWindow(messageBoxSettings, IsDarkMode);
            Window parentWindow = MainView.FindParentWindow(page);
            SetDialogCenterWindow(parentWindow, ref messageBox);
            messageBox.ShowDialog();
        }
        #endregion

        #region ダイアログをメイン画面の中央に表示
        /// <summary>
        /// ダイアログをメイン画面の中央に表示するメソッド
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parentWindow"></param>
        /// <param name="dialogWindow"></param>
        public static void SetDialogCenterWindow<T>(Window parentWindow, ref T dialogWindow) where T : Window
        {
            // 親ウィンドウのサイズと位置を取得
            double parentLeft = parentWindow.Left;
            // The actual size, since a window with no set size has NaN Width and Height. Left and
            // Top of a maximized window are its restore bounds, so the work area is taken.
            double parentTop = parentWindow.Top;
            double parentWidth = parentWindow.ActualWidth;
            double parentHeight = parentWindow.ActualHeight;
            if (parentWindow.WindowState == WindowState.Maximized) { parentLeft = SystemParameters.WorkArea.Left; parentTop = SystemParameters.WorkArea.Top; }

            //ダイアログに親ウィンドウのオーナーをセット
            dialogWindow.Owner = parentWindow;

            // 親ウィンドウの中央にダイアログを表示
            double centerX = parentLeft + (parentWidth - dialogWindow.Width) / 2;
            // Example: parent Left 100, ActualWidth 1200 and a dialog Width of 400 give Left 100 +
            // (1200 - 400) / 2 = 500. A dialog wider or taller than the parent gets a position
            // left of or above the parent's edge.
            double centerY = parentTop + (parentHeight - dialogWindow.Height) / 2;

            dialogWindow.Left = centerX;
            dialogWindow.Top = centerY;
        }
        #endregion

        #region ラジオボタン解除
        /// <summary>
        /// ラジオボタンのチェック状態を全てクリアする
        /// </summary>
        public static void ClearRadioButtonsSelection(ItemsControl itemsControl)
        {
            // ContainerFromIndex returns null for items without a generated container, such as
            // items scrolled out of view under virtualization, so those are skipped.
            for (int i = 0; i < itemsControl.Items.Count; i++)
            {
                FrameworkElement container = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                if (container != null)
                {
                    // Only the first RadioButton found in each container is cleared; any further
                    // ones in the same item keep their state.
                    RadioButton btn = FindFirstRadioButton(container);
                    if (btn != null)
                    {
                        btn.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search in visual-tree order: each child is tested before its own subtree,
        /// and an earlier child's whole subtree before later siblings. Returns null when there is
        /// no RadioButton below the parent.
        /// </summary>
        private static RadioButton FindFirstRadioButton(DependencyObject parent)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is RadioButton btn)
                    return btn;

                RadioButton result = FindFirstRadioButton(child);
                if (result != null)
                    return result;
            }
            return null;
        }
        #endregion

        #region リストボックス制御
        /// <summary>
        /// DragEnterイベント時の挙動制御
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ScrollControl"></param>
        /// <param name="e"></param>
        public static void ListBoxScrollToVerticalOffset<T>(T ScrollControl, DragEventArgs e) where T : ItemsControl
        {
            // The ScrollViewer is looked up inside the control's visual tree; without one, the
            // drag event has no effect.
            ScrollViewer scroll = VisualTreeHelperWrapper.FindVisualChild<ScrollViewer>(ScrollControl);
            if (scroll != null)
            {
                //UIの色領域下端
                double stop = 30;
                //List部分のY ポジション
                var ypos = e.GetPosition(ScrollControl).Y;
                //移動バー量
                var nofs = 10.0;
                // Example: with ActualHeight 300, a drag at Y 20 scrolls up by 10 and one at Y
                // 285, beyond 270, scrolls down by 10. Positions in between leave the offset
                // alone, and each call moves it at most once.
                if (ypos < stop)
                {
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset - nofs);
                }
                else if (ypos > ScrollControl.ActualHeight - stop)
                {
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset + nofs);
                }
            }
        }
        #endregion
    }
}
