/*
 * Shows whether a newer Start-8X version is available and links to the homepage. The constructor
 * reads the homepage URL from the assembly's trademark attribute. Window_Loaded creates a
 * LorroLio, subscribes updater_OnUpdate and runs the check, whose bool picks the status text,
 * while a failed setup shows a failure message.
 */
using System;
using System.Windows;
using System.Reflection;

using EvneRex;

namespace Start8X
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        private LorroLio updater = null;

        private String homepageUrl = null;

        public UpdateWindow()
        {
            InitializeComponent();

            // homepage url
            try
            {
                // If the assembly has no trademark attribute, GetCustomAttribute returns null,
                // reading Trademark throws and the catch leaves homepageUrl null.
                AssemblyTrademarkAttribute trademarkAtt = (AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTrademarkAttribute));
                homepageUrl = trademarkAtt.Trademark;
            }
            catch (Exception)
            {
                homepageUrl = null;
            }
        }

        // load window; start the update check
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtUpdateState.Text = "Checking for updates...";

            // Always try to catch exceptions, so that the program doesn't crash
            try
            {
                updater = new LorroLio();
                // The handler is subscribed before RunUpdateCheck so an answer raised from within
                // that call still reaches it.
                updater.OnUpdate += new LorroLio.UpdateHandler(updater_OnUpdate);
                updater.RunUpdateCheck();
            }
            catch (Exception)
            {
                updater = null;
                txtUpdateState.Text = "The update check failed.";
            }
        }

        // answer of the update check (on the UI thread)
        void updater_OnUpdate(bool update)
        {
            // true means a newer version exists; false covers an up-to-date version.
            if (update)
            {
                txtUpdateState.Text = "A newer version of Start-8X is available.";
            }
            else
            {
                txtUpdateState.Text = "Start-8X is up to date.";
            }
        }

        private void btnHomepage_Click(object sender, RoutedEventArgs e)
        {
            // Without a URL from the attribute the button does nothing.
            if (String.IsNullOrEmpty(homepageUrl))
            {
                return;
            }

            // open url in default browser
            try
            {
                // Process.Start is handed the URL itself, and a failure to open it shows nothing.
                System.Diagnostics.Process.Start(homepageUrl);
            }
            catch (Exception)
            {
            }
        }
    }
}
