/*
 * Keeps one running copy of the application per machine and name through a named event. The first
 * launch creates the event and waits on it in the thread pool, while later launches signal it and
 * exit, which brings the first copy's main window to the front.
 */
using System;
using System.Threading;
using System.Windows;

namespace Jaldenix.Filter.Control
{
    /// <summary>
    /// Implements a class for staying single instance.
    /// </summary>
    public static class SingleInstance
    {
        internal static void Create(String applicationName, Application application)
        {
            EventWaitHandle eventWaitHandle = null;
            // For an application named App on machine PC1, the event name is PC1_App.
            String eventName = String.Format("{0}_{1}", Environment.MachineName, applicationName);
            bool firstApplication = false;

            try
            {
                eventWaitHandle = EventWaitHandle.OpenExisting(eventName);
            }
            catch
            {
                firstApplication = true;
            }

            if (firstApplication)
            {
                // Another launch may have made the event since; then this one is not the first.
                eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventName, out firstApplication);
            }

            if (firstApplication)
            {
                // Waits with no timeout and stays registered after each signal, so every later
                // launch can wake this copy again.
                ThreadPool.RegisterWaitForSingleObject(eventWaitHandle, EventWaitHandleCallback, application, -1, false);

                eventWaitHandle.Close();
            }
            else
            {
                eventWaitHandle.Set();
                Environment.Exit(0);
            }
        }

        private static void EventWaitHandleCallback(Object sender, bool timedOut)
        {
            ((Application)sender).Dispatcher.BeginInvoke((Action)(() =>
            {
                if (App.MainAppWindow != null)
                    ActivateWindow(App.MainAppWindow);
            }), new object[0]);
        }

        private static void ActivateWindow(Window window)
        {
            window.Activate();

            // Turning Topmost on and then off raises the window above others without leaving it
            // pinned there.
            window.Topmost = true;
            window.Topmost = false;

            window.Focus();
        }
    }
}
