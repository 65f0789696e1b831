using System;
using System.Windows;

namespace Start8X
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        // start the menu; "Start-8X.exe settings" opens the settings too
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();

            mainWindow.CommandLineArgs(Environment.GetCommandLineArgs());
        }
    }
}
