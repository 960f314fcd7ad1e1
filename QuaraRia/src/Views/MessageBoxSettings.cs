/*
 * Holds a message box's title, text, button set, three button labels and a mode number, which the
 * dialog helpers hand to the DrillExpress message box windows. One constructor takes the title and
 * text with optional buttons and labels, and the other fills fixed texts for the OK, YesNoCancel
 * and OKCancel sets. Both start with mode 0, and callers may overwrite any property afterwards.
 */
using System.Windows;

namespace QuaraRia.Views
{
    /// <summary>
    /// メッセージボックスの表示設定
    /// </summary>
    public class MessageBoxSettings
    {
        public string messageBoxTitle { get; set; }
        public string messageBoxText { get; set; }
        public string buttonTextOK { get; set; }
        public string buttonTextNG { get; set; }
        public string buttonTextCancel { get; set; }
        public MessageBoxButton messageBoxButton { get; set; }
        /// <summary>
        /// Both constructors set 0; the error mini dialog helper sets 1.
        /// </summary>
        public int messageBoxMode { get; set; }

        /// <summary>
        /// タイトル・メッセージ・ボタン構成を指定して作成
        /// </summary>
        public MessageBoxSettings(string title, string message, MessageBoxButton msgBoxButton = MessageBoxButton.OKCancel, string textOK = "OK", string textNG = "", string textCancel = "キャンセル")
        {
            // textNG defaults to empty, so the two-argument form fills only the OK and cancel
            // labels.
            messageBoxTitle = title;
            messageBoxText = message;
            messageBoxButton = msgBoxButton;
            buttonTextOK = textOK;
            buttonTextNG = textNG;
            buttonTextCancel = textCancel;
            messageBoxMode = 0;
        }

        /// <summary>
        /// ボタン構成ごとの既定内容で作成
        /// </summary>
        public MessageBoxSettings(MessageBoxButton msgButtonType)
        {
            // Any other button set, such as YesNo, matches no case: the strings stay null, the
            // button stays at its default OK and the mode stays 0.
            switch (msgButtonType)
            {
                case MessageBoxButton.OK:
                    messageBoxTitle = "保存";
                    messageBoxText = "保存が完了しました";
                    buttonTextOK = "OK";
                    buttonTextNG = string.Empty;
                    buttonTextCancel = string.Empty;
                    messageBoxButton = MessageBoxButton.OK;
                    messageBoxMode = 0;
                    break;
                case MessageBoxButton.YesNoCancel:
                    messageBoxTitle = "変更確認";
                    messageBoxText = "編集内容が保存されていません。保存しますか？";
                    buttonTextOK = "保存";
                    buttonTextNG = "変更を破棄";
                    buttonTextCancel = "キャンセル";
                    messageBoxButton = MessageBoxButton.YesNoCancel;
                    messageBoxMode = 0;
                    break;
                case MessageBoxButton.OKCancel:
                    messageBoxTitle = "ページ移動確認";
                    messageBoxText = "変更内容が破棄されます。よろしいですか？";
                    // Here the OK label is empty while the NG label carries 変更を破棄.
                    buttonTextOK = string.Empty;
                    buttonTextNG = "変更を破棄";
                    buttonTextCancel = "キャンセル";
                    messageBoxButton = MessageBoxButton.OKCancel;
                    messageBoxMode = 0;
                    break;
            }
        }
    }
}
