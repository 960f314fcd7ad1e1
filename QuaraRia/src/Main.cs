/*
 * Runs as a Mastercam NET-Hook add-in that opens the main window of the drilling tool. Init
 * installs global handlers for unhandled exceptions and logs a first-run message once, clearing a
 * persisted setting so later sessions skip it. Run restores an already minimized window, or else
 * checks the license, writes a log banner, and shows a new MainView bound to a MainViewModel as a
 * modal dialog owned by the Mastercam main window. RunUserDefined shows a message box built from
 * resource strings. Exceptions that reach the handlers are shown in a Mastercam exception dialog
 * and written to the Mastercam event log.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using Mastercam.App;
using Mastercam.App.Types;
using Mastercam.Database;
using Mastercam.Database.Types;
using Mastercam.Geometry;
using Mastercam.IO;
using Mastercam.IO.Types;
using Mastercam.Support;
using Mastercam.Support.UI;
using Mastercam.Tables;
using QuaraRia.GcLicenseLib;
using System.Threading;
using System.Windows.Forms;
using Application = System.Windows.Application;
using EventManager = Mastercam.IO.EventManager;
using System.Reflection;
using Newtonsoft.Json;
using WinForms = System.Windows.Forms;
using QuaraRia.Models;
using QuaraRia.ViewModels;
using QuaraRia.Services;
using QuaraRia.Properties;
using QuaraRia.Views;

namespace QuaraRia
{
    public class Main : NetHook3App
    {
        #region Private Properties
        private MainView view;
        #endregion

        #region override methods

        public override MCamReturn Init(int param)
        {
            // AppDomain-level handler catches exceptions thrown on any thread; ExceptionObject is
            // not always an Exception, in which case the handler receives null.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(
                (sender, args) => HandleUnhandledException(args.ExceptionObject as Exception));

            // Routes exceptions on the Windows Forms UI thread to ThreadException instead of
            // terminating; Windows Forms only accepts this setting before its first window is
            // created.
            WinForms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            WinForms.Application.ThreadException += new ThreadExceptionEventHandler(
                (sender, args) => HandleUnhandledException(args.Exception));
            
            // The flag is persisted with Save, so the first-run log entry is written in one
            // session only.
            if(Settings.Default.FirstTimeRunning)
            {
                var result = ResourceReaderService.GetString("FirstTimeRunning");
                string MethodBase = Assembly.GetExecutingAssembly().FullName;
                // ResourceReaderService returns a result object; when the lookup fails, its error
                // text is logged in place of the message.
                EventManager.LogEvent(MessageSeverityType.Information, MethodBase, result.IsSuccess ? result.Value : result.Error);
                Settings.Default.FirstTimeRunning = false;
                Settings.Default.Save();
            }

            return base.Init(param);
            
        }

        public override MCamReturn Run(int param)
        {
            
            // если окно сверла было минимизировано, то восстанавливаем его в обычный режим
            
            if(this.view != null)
                if(this.view.WindowState == WindowState.Minimized)
                {
                    // Restoring returns early, so neither the license check nor a second window
                    // happens in this case.
                    this.view.WindowState = WindowState.Normal;
                    return MCamReturn.NoErrors;
                }

            // проверяем валидность данных лицензии
            if(!this.CheckLicenseInfo())
            {
                // A failed license check still reports NoErrors to Mastercam and shows nothing
                // here; the main window simply does not open.
                return MCamReturn.NoErrors;
            }
            // создаем логгер
            Logger logger = new Logger();
            logger.Log(new LogString("##################################################", false));
            logger.Log(new LogString("3D Drill Express 起動", true));

            // создаем главное окно программы

            this.view = new MainView
            {
                DataContext = new MainViewModel()
            };

            // присваиваем родительское окно
            IntPtr handle = MastercamWindow.GetHandle().Handle;
            // Setting Owner to the Mastercam window handle makes the WPF window owned by
            // Mastercam, keeping it in front of the Mastercam window.
            var helper = new WindowInteropHelper(this.view) { Owner = handle };

            // ShowDialog blocks until the window closes; Run returns NoErrors whatever the dialog
            // result is.
            var result = this.view.ShowDialog();

            return MCamReturn.NoErrors;
        }


        /// <summary>
        /// Each of the message and title falls back to its resource lookup error text when the
        /// lookup fails.
        /// </summary>
        public MCamReturn RunUserDefined(int param)
        {
            var message = ResourceReaderService.GetString("UserMessage");
            var title = ResourceReaderService.GetString("Title");
            DialogManager.OK(message.IsSuccess ? message.Value : message.Error, title.IsSuccess ? title.Value : title.Error);

            return MCamReturn.NoErrors;
        }
        #endregion


        #region private methods
        /// <summary>
        /// The dialog gets both the outer message and the inner exception, while the log records
        /// the inner message when there is one and the outer message otherwise, tagged with the
        /// assembly's full name.
        /// </summary>
        private void HandleUnhandledException(Exception e)
        {
            DialogManager.Exception(new Mastercam.App.Exceptions.MastercamException(e.Message, e.InnerException));
            string message = e.InnerException != null ? e.InnerException.Message : e.Message;
            string MethodBase = Assembly.GetExecutingAssembly().FullName;
            EventManager.LogEvent(MessageSeverityType.Error, MethodBase, message);
        }

        /// <summary>
        /// Проверяет данные лицензии для текущего профиля пользователя и серийного номера.
        /// Если лицензия не действительна, возвращает false и основная программа не запускается.
        /// </summary>
        /// <returns></returns>
        private bool CheckLicenseInfo()
        {
            // The license file lives in a subfolder of Mastercam's shared directory, joined by
            // plain string concatenation.
            string licFileName = SettingsManager.SharedDirectory + "Lantedor\\GCLicense.json";
            UserType userType = Configuration.GetUserType();
            // Only licenseType, userConfigID and serialNumber are inputs; the other locals are ref
            // outputs filled in by the library call.
            int licenseType = 1;
            int licenseStatus = 0;
            int userConfigID = (int)userType;
            int serialNumber = Configuration.GetSerialNumber();
            int errorCode = 0;
            int validDay = 0;
            int restDay = 0;
            int holesNum = 0;
            int extraInfo1 = 0;
            int extraInfo2 = 0;
            string magicCode = string.Empty;

            // Проверяем существует ли файл лицензии, все ли поля должным образом заполнены, действительны ли они и активирована ли лицензия для введенного серийного номера
            bool retLicense = GcLicenseUtils.GetLicenseInfo(licFileName,
                licenseType,
                userConfigID,
                ref licenseStatus,
                serialNumber,
                ref errorCode,
                ref validDay,
                ref restDay,
                ref holesNum,
                ref extraInfo1,
                ref extraInfo2,
                ref magicCode,
                "",
                0);


            // Only the boolean result decides; status, error code, day counts and the other
            // outputs are not inspected.
            if(!retLicense)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
