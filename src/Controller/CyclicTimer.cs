using System;
using System.Globalization;
using System.Threading;
using torneTec.Veos.Components.VeosPlayer.Gui;

namespace torneTec.Veos.Components.VeosPlayer.Controller
{
    /// <summary>
    /// Tracks simulated and real elapsed time while a simulation runs and shows it in the main
    /// form's time field; Start and Stop only act on a change of the running state, so repeated
    /// calls are ignored.
    /// </summary>
    static class CyclicTimer
    {
        #region Members

        private static Timer timer;

        private static DateTime start;

        private static bool isRunning = false;

        #endregion

        #region Timer handling

        internal static void Start()
        {
            if(!isRunning)
            {
                // store real time
                start = DateTime.Now;
                // set state initially
                SetDefaultState();

                // The callback first fires at once and then every 100 ms on a thread-pool thread,
                // so the status text is rewritten about ten times a second until Stop disposes the
                // timer.
                timer = new Timer(
                        (o) =>
                        {
                            // check simulation state
                            UpdateStatusString();
                        }, new object(), 0, 100);

                isRunning = true;
            }
        }

        /// <summary>
        /// Notified by OffSimController when simulation shall stop.
        /// </summary>
        internal static void Stop()
        {
            if (isRunning)
            {
                // Cleared first, so that a status text a timer callback has still to show is
                // dropped and can't replace the summary below.
                isRunning = false;

                // Real time is measured from the moment Start ran, e.g. Start at 10:00:00.000 and
                // Stop at 10:00:02.500 gives 2.500 s.
                TimeSpan elapsed = DateTime.Now.Subtract(start);

                // Fixing the thread culture while formatting keeps "." as the decimal separator in
                // the "0.000" format, so 1.5 s shows as "1.500" whatever the user's locale; the
                // caller's culture is put back afterwards.
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                string timeValues = "Simulated time (s): "
                     + string.Format("{0:0.000}", OffSimController.Instance.SimulationTime);

                timeValues += ",  Elapsed real time (s): "
                        + string.Format("{0:0.000}", elapsed.TotalSeconds) + "";
                Thread.CurrentThread.CurrentCulture = culture;

                MainForm.Instance.SetTime(timeValues);

                timer.Dispose();
            }
        }

        #endregion

        #region Simulation status

        private static void SetDefaultState()
        {
            MainForm.Instance.SetTime(string.Empty);
        }

        private static void UpdateStatusString()
        {
            // Runs on the timer thread, so the culture has to be set here too and not only on the
            // thread that calls Stop.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            string timeValues = "Simulation time (s): "
                 + string.Format("{0:0.000}", OffSimController.Instance.SimulationTime);
            // Shown only if Stop has not run by the time the user interface thread takes it
            MainForm.Instance.UglyInvoke(() => { if (isRunning) MainForm.Instance.SetTime(timeValues); });
        }

        #endregion
    }
}
