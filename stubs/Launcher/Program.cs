// The host's launcher: does what Android does to start the app, and no more. It sets the data
// folder, loads the app's assembly, prepares the main looper, starts the MAIN/LAUNCHER activity
// through the Android stand-in's ActivityThread and runs the main loop. The screen is printed as
// text (Screen) and commands read from stdin act as a finger and as the system would (Commands).
// An exception that leaves the main loop ends the process, as an app crash does.
using System;
using System.IO;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Environment = System.Environment;

namespace Launcher
{
    static partial class Program
    {
        static int Main(string[] args)
        {
            var data = Environment.GetEnvironmentVariable("APP_DATA_DIR");
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Launcher [--data DIR]   (commands on stdin; 'help' lists them)");
                    return 2;
                }
            }
            data = Path.GetFullPath(string.IsNullOrEmpty(data) ? "data" : data);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("APP_DATA_DIR", data);

            // ActivityThread finds the app's components among the loaded assemblies.
            Assembly.Load(AppAssembly);
            Looper.PrepareMainLooper();
            Screen.Start();
            Application.Context.StartActivity(LauncherIntent());
            Commands.Start();
            // An exception thrown by the app's work on the main thread leaves Loop and Main: the
            // runtime prints it, raises AppDomain.UnhandledException (the app's crash handler) and
            // ends the process with a non-zero code, as an uncaught exception ends an Android app.
            Looper.Loop();
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }

        // What the home screen's icon sends.
        internal static Intent LauncherIntent()
            => new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
    }
}
