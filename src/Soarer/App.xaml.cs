using System;
using System.Windows;
using System.Windows.Threading;

namespace Soarer
{
  /// <summary>
  /// App.xaml の相互作用ロジック
  /// </summary>
  public partial class App : System.Windows.Application
  {
    // Application Entry Point.
    private void Application_Startup(object sender, StartupEventArgs e)
    {
      // Relative files (update.zip, old_version, LastException.json) are found beside Soarer.exe.
      Environment.CurrentDirectory = Settings.Utilities.StartupPath;
      // UI-thread exceptions are swallowed. Only those from other threads are reported and end the
      // app.
      DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
    }

    private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      e.Handled = true;
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      // ExceptionObject need not be an Exception, and in that case the cast passes null.
      ReportException.ReportUnhandledException(e.ExceptionObject as Exception);
      // This runs on the failing thread, and Shutdown must run on the application's own.
      Dispatcher.Invoke(new Action(() => Shutdown()));
    }
  }
}
