// The host's input: one command a line from stdin (typed, or a piped file), read on a background
// thread and run on the main loop; the next line is read once the screen has settled, and at the
// end of the input the launcher quits. Commands do what a finger does to the last printed screen
// (tap, type, pick, back, answer) and what the system delivers (a link, a push notification and a
// tap on the last one posted, BOOT_COMPLETED, going to the background and coming back).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Plugin.FirebasePushNotification;

namespace Launcher
{
    static class Commands
    {
        const string Help = "commands: tap N | hold N | type N TEXT | keys N TEXT | pick N ITEM | back | answer TEXT | open URI | push KEY=VALUE... | notification | boot | sleep | resume | quit";

        // A person's taps come a second or more apart, and the app ignores a guarded tap within a
        // second of the one before (MultipleTapReceiver); a piped file's lines are spaced so too.
        const int FingerSpacingMs = 1100;
        static readonly string[] fingerVerbs = { "tap", "hold", "type", "keys", "pick", "answer", "back" };

        static Handler main;
        static long lastFingerAt = -FingerSpacingMs;

        public static void Start()
        {
            main = new Handler(Looper.MainLooper);
            new Thread(Read) { IsBackground = true, Name = "commands" }.Start();
        }

        static void Read()
        {
            Step(null);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (Array.IndexOf(fingerVerbs, line.Split(' ')[0].ToLowerInvariant()) >= 0)
                {
                    var wait = lastFingerAt + FingerSpacingMs - System.Environment.TickCount64;
                    if (wait > 0) Thread.Sleep((int)wait);
                    lastFingerAt = System.Environment.TickCount64;
                }
                Step(line);
            }
            main.Post(() => Looper.MainLooper.Quit());
        }

        // Runs the command on the main loop and waits until its screen is printed.
        static void Step(string line)
        {
            using var done = new ManualResetEventSlim();
            main.Post(() =>
            {
                Screen.BeginStep(done);
                if (line != null && !Run(line)) Screen.EndStep();
            });
            done.Wait();
        }

        // False when the command did nothing (it says why).
        static bool Run(string line)
        {
            var verb = Word(ref line);
            switch (verb)
            {
                case "tap":
                    return Act(ref line, t => t.Tap, "tap", (t, _) => t.Tap());
                case "hold":
                    return Act(ref line, t => t.Hold, "hold", (t, _) => t.Hold());
                case "type":
                    return Act(ref line, t => t.Type, "type into", (t, text) => t.Type(text));
                case "keys":
                    // Typing without the keyboard's Done: the box keeps the focus (suggestions as you type).
                    Renderer.KeepFocus = true;
                    try { return Act(ref line, t => t.Type, "type into", (t, text) => t.Type(text)); }
                    finally { Renderer.KeepFocus = false; }
                case "pick":
                    return Act(ref line, t => t.Pick, "pick from", (t, item) => t.Pick(item));
                case "back":
                    if (!Dialogs.Back()) ActivityThread.CurrentActivity?.OnBackPressed();
                    return true;
                case "answer":
                    var answered = Dialogs.Answer(line);
                    if (answered == true) return true;
                    Console.WriteLine(answered == null ? "no dialog is open" : "the dialog on top has no answer \"" + line + "\"");
                    return false;
                case "open":
                    // A link from another app (a browser): a VIEW intent, delivered as Android does.
                    Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(line))
                        .AddCategory(Intent.CategoryBrowsable).AddFlags(ActivityFlags.NewTask | ActivityFlags.SingleTop));
                    return true;
                case "push":
                    var data = Pairs(line);
                    if (data == null) break;
                    // The push service hands the message over on a thread of its own.
                    new Thread(() => ((FirebasePushNotificationImplementation)CrossFirebasePushNotification.Current).ReceiveNotification(data)) { Name = "push" }.Start();
                    return true;
                case "notification":
                    // A tap on the last posted notification: it goes (auto-cancel) and its intent is sent.
                    var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
                    var last = manager.GetActiveNotifications().LastOrDefault();
                    if (last == null)
                    {
                        Console.WriteLine("no notification is posted");
                        return false;
                    }
                    if (last.Notification.Flags.HasFlag(NotificationFlags.AutoCancel)) manager.Cancel(last.Id);
                    last.Notification.ContentIntent?.Send();
                    return true;
                case "boot":
                    Application.Context.SendBroadcast(new Intent(Intent.ActionBootCompleted));
                    return true;
                case "sleep":
                    ActivityThread.CurrentActivity?.MoveTaskToBack(true);
                    return true;
                case "resume":
                    Application.Context.StartActivity(Program.LauncherIntent());
                    return true;
                case "quit":
                    Looper.MainLooper.Quit();
                    return true;
            }
            Console.WriteLine(Help);
            return false;
        }

        // `VERB N [TEXT]` on the last printed screen's element N.
        static bool Act<T>(ref string line, Func<Target, T> can, string what, Action<Target, string> act) where T : class
        {
            var number = Word(ref line);
            var targets = Screen.Targets;
            if (!int.TryParse(number, out var n) || n < 1 || n > targets.Count)
            {
                Console.WriteLine("no element " + number + " on the screen (1.." + targets.Count + ")");
                return false;
            }
            var target = targets[n - 1];
            if (can(target) == null)
            {
                Console.WriteLine("cannot " + what + " " + n + ": " + target.Text
                    + (target.Type != null ? "  (type " + n + " TEXT)" : target.Pick != null ? "  (pick " + n + " ITEM)" : target.Tap != null ? "  (tap " + n + ")" : ""));
                return false;
            }
            try
            {
                act(target, line);
            }
            catch (PickException e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        static string Word(ref string line)
        {
            line = line.TrimStart();
            var end = line.IndexOf(' ');
            var word = end < 0 ? line : line.Substring(0, end);
            line = end < 0 ? "" : line.Substring(end + 1).Trim();
            return word.ToLowerInvariant();
        }

        // KEY=VALUE pairs; a value may be quoted ("..." or '...') to hold spaces.
        static IDictionary<string, object> Pairs(string line)
        {
            var data = new Dictionary<string, object>();
            var i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i])) { i++; continue; }
                var eq = line.IndexOf('=', i);
                if (eq < 0) return null;
                var key = line.Substring(i, eq - i);
                var value = new StringBuilder();
                i = eq + 1;
                if (i < line.Length && (line[i] == '"' || line[i] == '\''))
                {
                    var quote = line[i++];
                    while (i < line.Length && line[i] != quote) value.Append(line[i++]);
                    i++;
                }
                else
                    while (i < line.Length && !char.IsWhiteSpace(line[i])) value.Append(line[i++]);
                data[key] = value.ToString();
            }
            return data.Count == 0 ? null : data;
        }
    }
}
