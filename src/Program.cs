using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using AemCompanionCommon;
using System.Reflection;

namespace AemCompanion
{
    static class Program
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared logic for starting the application based on the arguments provided at the command prompt.
        /// </summary>
        private static void RunApplication(string[] args, ConsoleWriter writer)
        {
            // Logging is configured first so that everything below, including the argument
            // handling, gets logged.
            log4net.Config.XmlConfigurator.Configure();

            log.DebugFormat("Main: entering with {0} args", args.Count());
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // build utility class to handle spawning processes
            ProcessExecutor executor = new ProcessExecutor();

            WebHandler web = new WebHandler(executor);
            
            // With no arguments, this process becomes the tray instance. With any arguments, it is
            // a short-lived command that forwards its request and exits.
            if (args.Length == 0)
            {
                // ensure only one instance is running at a time
                bool newMutex = false;
                // The mutex name is global to the session, so a second launch without arguments
                // sees newMutex as false and exits.
                var mutex = new System.Threading.Mutex(true, "AemWindowsCompanion", out newMutex);

                if (!newMutex)
                {
                    MessageBox.Show(Properties.Resources.AlreadyRunning, Properties.Resources.AlreadyRunningTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    log.Info("Instance already running, exiting");
                    return;
                }

                log.Info("Starting notification panel application");

                // attach the console writer (this is how errors and warnings from the sync process are relayed to this application)
                Console.SetOut(writer);

                System.Guid appUuid;
                bool parsed = System.Guid.TryParse(Properties.Settings.Default.AppId, out appUuid);

                // A missing or unparsable AppId is replaced with a new GUID and saved, so the ID
                // stays the same across later launches.
                if (!parsed)
                {
                    // generate the new app id and save it in the settings file
                    appUuid = System.Guid.NewGuid();
                    Properties.Settings.Default.AppId = appUuid.ToString();
                    Properties.Settings.Default.Save();
                }

                using (ProcessIcon pi = new ProcessIcon(executor, appUuid))
                {
                    // The handlers are registered before Display, so exceptions on the UI thread
                    // during the message loop show a message instead of ending the process.
                    Application.ThreadException += Application_ThreadException;
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

                    pi.Display();

                    // make sure the application runs!
                    Application.Run();
                }

                // This keeps the mutex reachable until here, so garbage collection cannot release
                // the single-instance lock while the tray is running.
                GC.KeepAlive(mutex);
            }
            else
            {
                log.DebugFormat("Executing console with {0} arguments, requested method of '{1}'", args.Length, args[0]);

                // args[0] chooses the command. Anything that matches no known request is treated
                // as an asset path.
                if (args[0] == SyncHandler.EnableSyncRequest)
                {
                    if (args.Length < 2)
                    {
                        log.Error("unable to complete sync request. insufficient arguments");
                        throw new Exception("Unable to enable sync without target host");
                    }

                    // enable sync between local and remote
                    log.DebugFormat("Enabling sync with host {0}", args[1]);
                    SyncHandler.EnableSync(args[1]);
                }
                else if (args[0] == SyncHandler.DisableSyncRequest)
                {
                    // disable sync between local and remote
                    log.Info("Disabling sync");
                    SyncHandler.DisableSync();
                }
                else if (args[0] == SyncHandler.UpdateHostRequest)
                {
                    if (args.Length < 2)
                    {
                        log.Error("unable to complete update host request. insufficient arguments");
                        throw new Exception("Unable to update host without target host");
                    }

                    // update the sync host target to the provided value
                    log.DebugFormat("Updating sync host to {0}", args[1]);
                    SyncHandler.UpdateHost(args[1]);
                }
                else if (args[0] == SyncHandler.UpdateLogLevelRequest)
                {
                    // This needs three values after the request name, and all three are passed to
                    // UpdateLogLevel.
                    if (args.Length < 4)
                    {
                        log.Error("unable to complete update log level request. insufficient arguments");
                        throw new Exception("Unable to update log level");
                    }

                    // update the log level to the provided value
                    log.DebugFormat("Updating log level to {0}", args[1]);
                    ApplicationCommon.UpdateLogLevel(args[1], args[2], args[3]);
                    
                    // The running instance is notified through the pipe so it can show that the
                    // log level changed.
                    ProcessExecutor.WriteToPipe(WebHandler.NotificationRequest, WebHandler.UrlEncode(String.Format(Properties.Resources.LogLevelUpdated, args[1])), false);
                }
                else if (args[0] == WebHandler.UploadFolderRequest)
                {
                    if (args.Length < 2)
                    {
                        log.Error("unable to complete folder upload request. insufficient arguments");
                        throw new Exception("Unable to upload folder without folder path");
                    }

                    // pass the folder to upload on to the running instance
                    string folder = args[1];
                    log.DebugFormat("Uploading folder {0}", folder);
                    ProcessExecutor.WriteToPipe(WebHandler.UploadFolderRequest, WebHandler.UrlEncode(folder), false);
                }
                else
                {
                    // just print the asset argument back to the other process
                    log.InfoFormat("received request to open or reveal assets: {0}", args[0]);
                    // The asset argument is URL-encoded before it is written to the pipe.
                    ProcessExecutor.WriteToPipe(WebHandler.AssetRequest, WebHandler.UrlEncode(args[0]), false);
                }
            }

            log.Debug("Main: exiting");
        }

        /// <summary>
        /// UI thread handler for unhandled exceptions
        /// </summary>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception, true);
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            using (ConsoleWriter writer = new ConsoleWriter())
            {
                using (CompanionTraceListener listener = new CompanionTraceListener())
                {
                    writer.WriteEvent += writer_WriteEvent;
                    writer.WriteLineEvent += writer_WriteEvent;

                    listener.WriteEvent += listener_WriteEvent;
                    listener.WriteLineEvent += listener_WriteEvent;

                    // route debug output to the logger
                    System.Diagnostics.Debug.Listeners.Add(listener);

                    try
                    {
                        // process unhandled errors
                        var domain = AppDomain.CurrentDomain;
                        // This is registered before any application code runs, so
                        // background-thread failures are logged, and shown to the user when marked
                        // as terminating.
                        domain.UnhandledException += new UnhandledExceptionEventHandler(appDomain_UnhandledException);
                        
                        RunApplication(args, writer);
                    }
                    catch (Exception ex)
                    {
                        // A message box appears only for the tray instance. Command-line failures
                        // such as missing arguments are only logged.
                        HandleException(ex, args.Length == 0, true);
                    }
                }
            }            
        }

        /// <summary>
        /// Pipes console write events to logger.
        /// </summary>
        private static void writer_WriteEvent(object sender, ConsoleWriterEventArgs e)
        {
            log.Debug(String.Format("[Console] {0}", e.Value));
        }

        /// <summary>
        /// Pipes trace listener events to logger.
        /// </summary>
        private static void listener_WriteEvent(object sender, ConsoleWriterEventArgs e)
        {
            log.Debug(String.Format("[TraceListener] {0}", e.Value));
        }

        /// <summary>
        /// Handler for unhandled exceptions in background threads.
        /// </summary>
        private static void appDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            HandleException(e.ExceptionObject, true, e.IsTerminating);
        }

        /// <summary>
        /// Centralized handler for exceptions.
        /// </summary>
        private static void HandleException(object e, bool showMessage = false, bool isTerminating = false)
        {
            // log the event
            if (e is Exception)
            {
                // ExceptionObject can be a non-Exception object, so anything else is logged
                // through its string form.
                log.Error("Encountered an unhandled exception.", (Exception)e);
            }
            else
            {
                log.ErrorFormat("Encountered an unhandled exception: {0}", e);
            }

            // let the user know, if necessary
            if (showMessage)
            {
                String message = Properties.Resources.UnexpectedError;

                if (isTerminating)
                    message = String.Format("{0}\r\n\r\n{1}", message, Properties.Resources.ApplicationWillClose);

                MessageBox.Show(message, Properties.Resources.UnexpectedErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
