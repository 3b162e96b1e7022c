/*
 * Logs every unhandled exception from tasks, the UI dispatcher and the AppDomain through one
 * logging method, and allows only one running instance. OnStartup first wires up the three
 * exception handlers. It then subscribes App_Startup before calling base.OnStartup, which raises
 * Startup. App_Startup takes a named Mutex whose name comes from an app setting. If another
 * instance already holds it, the existing process's window is brought to the front and this
 * process exits.
 */
using MetroUIMenu.Rs232Cmd;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using System.Runtime.InteropServices;
using Wpf_VideoWall.Helper;
using System.Diagnostics;
using System.Threading;

namespace Wpf_VideoWall
{
    /// <summary> 
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a field so the named mutex stays referenced for as long as the application runs.
        /// </summary>
        private Mutex mutex;
        [DllImport("user32.dll")]
        public static extern void SetForegroundWindow(IntPtr hwnd);
        [DllImport("User32.dll", EntryPoint = "ShowWindow")]
        public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

        protected override void OnStartup(StartupEventArgs e)
        {
            OnVideoWallAppStartup();
            // Subscribed before base.OnStartup because that call raises Startup; subscribing
            // afterwards would mean App_Startup never runs.
            Startup += App_Startup;
            base.OnStartup(e);
        }

        /// <summary> 
        /// 程序开始进行绑定未处理异常抓取事件 
        /// DispatcherUnhandledException的优先级比Application大些 
        /// 多线程中，子线程中的异常Application.DispatcherUnhandledException不会捕获 
        /// </summary> 
        private void OnVideoWallAppStartup()
        {
            TaskScheduler.UnobservedTaskException += OnTaskSchedulerUnhandledException;
            DispatcherUnhandledException += OnCurrentDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
        }

        /// <summary> 
        /// .net程序内非UI线程异常事件，非正常退出 
        /// </summary> 
        private static void OnTaskSchedulerUnhandledException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                var exception = e.Exception;
                if (exception != null)
                    HandleException(exception);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Done in finally so the task exception is marked observed even when logging
                // throws.
                e.SetObserved();
            }
        }

        private static void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // ExceptionObject need not be an Exception; such objects are skipped without
                // logging.
                var ex = e.ExceptionObject as Exception;
                if (ex != null)
                    HandleException(ex);
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
        }

        // 应用程序在dispatcher线程中产生的异常，会导致程序crash 
        private static void OnCurrentDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                HandleException(e.Exception);
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
            finally
            {
                // Marking it handled keeps the dispatcher running instead of letting the exception
                // end the application, and it is set even if logging failed.
                e.Handled = true;
            }
        }

        /// <summary> 
        /// 记录错误日志 
        /// </summary> 
        /// <param name="ex"></param> 
        private static void HandleException(Exception ex)
        {
            UtilsHelper.LogWrite(ex);
        }

        /// <summary>
        /// 防止程序多次实例化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            bool createdNew;
            // initiallyOwned is true; createdNew comes back false when a mutex with this name
            // already exists, which is taken to mean another instance is running.
            mutex = new Mutex(true, XmlServices.GetAppSetting("APP_Value"), out createdNew);
            if (!createdNew)
            {
                // The same setting is used as the process name, so only processes with exactly
                // that name are found; passing 1 to ShowWindow restores the window to normal size.
                foreach (Process process in Process.GetProcessesByName(XmlServices.GetAppSetting("APP_Value")))
                {
                    SetForegroundWindow(process.MainWindowHandle);
                    ShowWindow(process.MainWindowHandle, 1);
                    WPFNoSecond.SendMessage(process.MainWindowHandle);
                }
                Environment.Exit(0);
            }
        }

    }
}
