/*
 * Starts the application: obtains the native engine from engine.dll, initializes localization,
 * picks the project type from command-line arguments, creates the shared files tree and registers
 * a managed device-change callback with the engine's device manager. The engine, language manager,
 * tree and UI flags live in static fields that wizards and pages read later, so OnStartup sets
 * them before the base startup runs. Device notifications go from native code into OnDeviceChanged
 * through engineDeviceChangedHandler, then on to subscribers of deviceChangedEvent. A named mutex
 * is taken at start and released on exit when this process got ownership.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Media.Animation;

using EngineLib;
using MideRa.Utils;

namespace MideRa
{
    public partial class App : Application
    {
        /* External interface */
        [DllImport("engine.dll", EntryPoint = "GetDTEngine")]
        static extern IntPtr GetDTEngine(ref IDaemonProEngine pDaemonEngine);

        //Message boxes text
        public const string ProductName = "Obtanix Pro";


        /// <summary>
        /// Signature of the native device-change callback; the Cdecl attribute makes a function
        /// pointer built from this delegate use the C calling convention.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DeviceChangedDelegate(string deviceId, bool IsVirtual);

        /// <summary>
        /// The marshaler turns the returned BSTR into a managed string and frees the native copy.
        /// </summary>
        [DllImport("engine.dll", EntryPoint = "GetOSDisplayString")]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string GetOSDisplayString();

        /***********************************************************/

        public static IDaemonProEngine daemonEngine = null;
        public static ILanguageManager langManager = null;
        public static ITree projectTree = null;
        /// <summary>
        /// Multicast list behind the public deviceChangedEvent; null while nobody is subscribed.
        /// </summary>
        private static DeviceChangedDelegate deviceChangedHandler = null;
        /// <summary>
        /// Holds the delegate whose function pointer is handed to the engine; after startup it
        /// wraps this App instance's OnDeviceChanged.
        /// </summary>
        private static DeviceChangedDelegate engineDeviceChangedHandler = null;

        public static event DeviceChangedDelegate deviceChangedEvent
        {
            add
            {
                DeviceChangedDelegate _oldHandler;
                DeviceChangedDelegate _newHandler;
                // Lock-free add: retries until deviceChangedHandler was not swapped by another
                // thread between reading and writing.
                DeviceChangedDelegate _currentHandler = deviceChangedHandler;
                do
                {
                    _oldHandler = _currentHandler;
                    // Combining with a null list returns value itself, so the first subscriber
                    // becomes the whole list.
                    _newHandler = (DeviceChangedDelegate)Delegate.Combine(_oldHandler, value);
                    // The loop test casts to object to compare references, not invocation lists,
                    // so any concurrent replacement, even by an equal list, forces a retry with
                    // the fresh value.
                    _currentHandler = System.Threading.Interlocked.CompareExchange(ref deviceChangedHandler, _newHandler, _oldHandler);
                } while ((object)_currentHandler != (object)_oldHandler);
            }
            remove
            {
                DeviceChangedDelegate _oldHandler;
                DeviceChangedDelegate _newHandler;
                DeviceChangedDelegate _currentHandler = deviceChangedHandler;
                do
                {
                    _oldHandler = _currentHandler;
                    // Removing a handler that is not in the list returns the list unchanged;
                    // removing the last one yields null.
                    _newHandler = (DeviceChangedDelegate)Delegate.Remove(_oldHandler, value);
                    _currentHandler = System.Threading.Interlocked.CompareExchange(ref deviceChangedHandler, _newHandler, _oldHandler);
                } while ((object)_currentHandler != (object)_oldHandler);
            }
        }


        /// <summary>
        /// Private event whose delegate engineDeviceChangedHandler is handed to native code;
        /// keeping it in a static field stops the garbage collector from freeing the delegate
        /// while the engine can still call it.
        /// </summary>
        private static event DeviceChangedDelegate _deviceChangedEvent
        {
            add
            {
                DeviceChangedDelegate _oldHandler;
                DeviceChangedDelegate _newHandler;
                DeviceChangedDelegate _currentHandler = engineDeviceChangedHandler;
                do
                {
                    _oldHandler = _currentHandler;
                    _newHandler = (DeviceChangedDelegate)Delegate.Combine(_oldHandler, value);
                    _currentHandler = System.Threading.Interlocked.CompareExchange(ref engineDeviceChangedHandler, _newHandler, _oldHandler);
                } while ((object)_currentHandler != (object)_oldHandler);
            }
            remove
            {
                DeviceChangedDelegate _oldHandler;
                DeviceChangedDelegate _newHandler;
                DeviceChangedDelegate _currentHandler = engineDeviceChangedHandler;
                do
                {
                    _oldHandler = _currentHandler;
                    _newHandler = (DeviceChangedDelegate)Delegate.Remove(_oldHandler, value);
                    _currentHandler = System.Threading.Interlocked.CompareExchange(ref engineDeviceChangedHandler, _newHandler, _oldHandler);
                } while ((object)_currentHandler != (object)_oldHandler);
            }
        }

        /// <summary>
        /// Stays BurnData when no argument selects another project type.
        /// </summary>
        public static ProjectType showProject = ProjectType.BurnData;
        public static string ImageName = "";
        private string sMutexName = "{788886F4-8AAC-4f73-9DF1-F203A975CED2}";

        public static Window m_MainWnd = null;
        /// <summary>
        /// Read by BootableDiscWizard, which starts a burn only while this is true.
        /// </summary>
        public static bool NextPressed = false;

        //Device
        public static int CurrentDevice = 0;
        public static Storyboard discAnimated = null;

        public static Storyboard AdvancedPanelHide = null;
        public static Storyboard AdvancedPanelShow = null;

        public static System.Threading.Mutex mutex;
        public static bool bMutexInitiallyOwned;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Asks to own the named mutex on creation; bMutexInitiallyOwned comes back false when
            // a mutex of that name already existed.
            mutex = new System.Threading.Mutex(true, sMutexName, out bMutexInitiallyOwned);
            // Fills daemonEngine through the ref argument; every later engine call in this method
            // depends on it.
            App.GetDTEngine(ref App.daemonEngine);

            TCheckingResultInfo checkResult;
            App.daemonEngine.CheckActivation(1, 0, out checkResult);

            // Localization has to be ready before any localized string is read, such as wizard
            // titles.
            langManager = App.daemonEngine.GetLanguageManager();
            DTEngine.Localization.InitLocalization(langManager);

            //значения, приходящие в качестве параметров
            foreach (string param in e.Args)
            {
                // -g, -b and -e each pick a project and stop scanning; -i only sets BurnImage and
                // keeps scanning, so with arguments "-i" and a path the path becomes ImageName.
                // Any other non-empty argument is taken as the image name and ends the loop; empty
                // arguments are skipped.
                if (param == "-g")
                {
                    App.showProject = ProjectType.GrabDisc;
                    break;
                }
                else
                {
                    if (param == "-b")
                    {
                        App.showProject = ProjectType.BurnImage;
                        break;
                    }
                    else
                    {
                        if (param == "-e")
                        {
                            App.showProject = ProjectType.EraseDisc;
                            break;
                        }
                        else
                        {
                            if (param == "-i")
                            {
                                App.showProject = ProjectType.BurnImage;
                            }
                            else
                            {
                                if (param != "")
                                {
                                    App.showProject = ProjectType.BurnImage;
                                    ImageName = param;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            App.projectTree = daemonEngine.CreateFilesTree();

            // Device index saved by a wizard when it burns, defaulting to 0 when nothing was
            // saved.
            CurrentDevice = Utils.Settings.GetValue("GuiNamespace", "CurrentDevice", 0);

            IDeviceManager DeviceManager = daemonEngine.GetDeviceManager();
            // On failure the app reports the error, shuts down and returns before base.OnStartup
            // runs.
            if (DeviceManager == null)
            {
                MessageBox.Show("Device manager failed to load", ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
                return;
            }

            _deviceChangedEvent += OnDeviceChanged;
            // The function pointer stays valid only while engineDeviceChangedHandler is referenced,
            // and it must be set before this line or the pointer is taken from null.
            IntPtr deviceChangedCallback = Marshal.GetFunctionPointerForDelegate(engineDeviceChangedHandler);

            IPhysicalDeviceCollection devices = DeviceManager.GetPhysicalDevices();
            int deviceCount = devices.GetCount();
            DeviceManager.DevicesMonitorAddHandler(deviceChangedCallback, IntPtr.Zero);

            base.OnStartup(e);
        }

        /// <summary>
        /// Releases the mutex only when this process got ownership at startup; ReleaseMutex throws
        /// ApplicationException if the calling thread does not own it, and that case is ignored.
        /// </summary>
        private void OnExit(System.Object sender, System.Windows.ExitEventArgs e)
        {
            try
            {
                if (bMutexInitiallyOwned)
                {
                    mutex.ReleaseMutex();
                }
            }
            catch (System.ApplicationException)
            {
            }
        }

        /// <summary>
        /// Forwards the device id and virtual flag unchanged to deviceChangedEvent subscribers.
        /// </summary>
        private void OnDeviceChanged(string deviceId, bool IsVirtual)
        {
            // Read once, so a handler removed on another thread leaves no null to call.
            DeviceChangedDelegate handler = deviceChangedHandler;
            if (handler != null)
            {
                handler(deviceId, IsVirtual);
            }
        }
    }
}
