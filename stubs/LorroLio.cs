// Stand-in for the outside library EvneRex.LorroLio (update check), which no package registry serves:
// downloads the newest version number from App.config's "UpdateUrl" and tells whether it is newer than the running program.
using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace EvneRex
{
    public class LorroLio
    {
        public delegate void UpdateHandler(bool update);

        public event UpdateHandler OnUpdate;

        // start the check; the answer comes with OnUpdate on the calling (UI) thread
        public void RunUpdateCheck()
        {
            // remember the UI thread, to answer there
            Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);

            try
            {
                ThreadPool.QueueUserWorkItem(delegate(object state)
                {
                    bool newer = IsNewerVersionOut();
                    Answer(dispatcher, newer);
                });
            }
            catch (Exception)
            {
                Answer(dispatcher, false);
            }
        }

        // download the newest version number and compare it with ours; any failure means "no update"
        private static bool IsNewerVersionOut()
        {
            try
            {
                String url = ConfigurationManager.AppSettings["UpdateUrl"];
                if (String.IsNullOrEmpty(url))
                {
                    return false;
                }

                String text;
                using (WebClient client = new WebClient())
                {
                    text = client.DownloadString(url);
                }

                Version newest = new Version(text.Trim());
                Version current = Assembly.GetEntryAssembly().GetName().Version;

                return newest > current;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // raise OnUpdate on the remembered thread
        private void Answer(Dispatcher dispatcher, bool newer)
        {
            if (dispatcher == null)
            {
                RaiseOnUpdate(newer);
                return;
            }

            try
            {
                dispatcher.BeginInvoke(new Action(delegate
                {
                    RaiseOnUpdate(newer);
                }));
            }
            catch (Exception)
            {
            }
        }

        private void RaiseOnUpdate(bool newer)
        {
            UpdateHandler handler = OnUpdate;
            if (handler != null)
            {
                handler(newer);
            }
        }
    }
}
