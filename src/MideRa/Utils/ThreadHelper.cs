using System;
using System.Windows;
namespace MideRa.Utils
{
    public static class ThreadHelper
    {
        /// <summary>
        /// Execute the given action in the main dispatcher/UI thread
        /// </summary>
        /// <param name="action">The action to execute</param>
        /// <param name="synchronous">true when wait for the end of execution</param>
        public static void ExecuteInMainDispatcher(Action action, bool synchronous = true)
        {
            // Invoke blocks the caller until the UI thread has run the action; BeginInvoke queues
            // it and returns.
            if (synchronous)
            {
                // Calling this synchronously from a thread the UI thread is waiting on deadlocks.
                Application.Current.Dispatcher.Invoke(action);
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(action);
            }
        }
    }
}
