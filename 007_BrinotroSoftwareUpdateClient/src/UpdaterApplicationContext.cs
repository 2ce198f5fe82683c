using System;
using System.Windows.Forms;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// Runs the update checker: checks at start when asked to (/check, /i, or /startup when a
    /// check is due), otherwise stays resident and checks whenever the interval is due.
    /// </summary>
    public class UpdaterApplicationContext : ApplicationContext
    {
        private CheckForUpdatesForm _form = null;
        private Timer _timer = new Timer();

        public UpdaterApplicationContext()
        {
            if (UpdateCheckApplication.CheckImmediately || UpdateCheckApplication.IsInteractive
                || (UpdateCheckApplication.IsStartup && CheckIsDue()))
            {
                BeginUpdateCheck(UpdateCheckApplication.IsInteractive, UpdateCheckApplication.DiscoveryLocationOverride);
            }

            // A minute is fine-grained enough for intervals of an hour or more.
            _timer.Interval = 60000;
            _timer.Tick += delegate
            {
                if (CheckIsDue())
                    BeginUpdateCheck(false, UpdateCheckApplication.DiscoveryLocationOverride);
            };
            _timer.Start();
        }

        /// <summary>
        /// True when automatic checks are on and the interval since the last check has passed.
        /// </summary>
        private static bool CheckIsDue()
        {
            ApplicationSettings settings = UpdateCheckApplication.Settings;
            DateTime last = UpdateCheckApplication.Status.LastUpdateCheck;
            if (!settings.CheckAutomatically)
                return false;
            if (last == DateTime.MinValue)
                return true;

            DateTime due;
            switch (settings.Interval)
            {
                case ApplicationSettings.IntervalType.Hour: due = last.AddHours(1); break;
                case ApplicationSettings.IntervalType.Week: due = last.AddDays(7); break;
                case ApplicationSettings.IntervalType.Month: due = last.AddMonths(1); break;
                default: due = last.AddDays(1); break;
            }
            return due <= DateTime.Now;
        }

        /// <summary>
        /// Starts a check in the one check window, made anew once closed; does nothing while a
        /// check runs.
        /// </summary>
        public void BeginUpdateCheck(bool showInterface, string discoveryLocations)
        {
            if (_form == null || _form.IsDisposed)
            {
                _form = new CheckForUpdatesForm();
                // A window that was never shown is disposed by Close without a FormClosed event.
                _form.Disposed += delegate
                {
                    if (UpdateCheckApplication.ExitAfterCheck)
                        ExitThread();
                };
            }
            else if (_form.IsBusy())
            {
                return;
            }

            _form.BeginUpdateCheck(discoveryLocations, showInterface);
        }

        protected override void ExitThreadCore()
        {
            _timer.Stop();
            base.ExitThreadCore();
        }
    }
}
