using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Core.Authentication.Model;
using Core.Utility;
using Core.Utility.Custom;
using Core.Utility.Properties;
using Core.Utility.Services;
using SharedCode.Launcher;
using LocalStorage = SharedCode.Utility.Services.LocalStorage;
using Xamarin.Forms;
using Xunit;
using Application = Xamarin.Forms.Application;

namespace Tests.Start
{
    /// <summary>
    /// The app started as the launcher starts it: a main looper on a thread of its own, the
    /// MAIN/LAUNCHER intent through the Android stand-in's ActivityThread, then each step run on
    /// the main thread as a finger's tap is. An exception that leaves the main loop is the app's
    /// crash and fails the test. Disposing finishes the activity and ends the loop, and gives the
    /// other tests the process as it was: no main looper and the services registered before.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        const int TimeoutMs = 20000;

        // The head registers its services once per process (ApplicationManager), so a later start
        // gets them from here.
        static Dictionary<Type, object> _headServices;

        readonly Dictionary<Type, object> _servicesBefore;
        readonly Thread _thread;
        Handler _main;
        Exception _crash;

        public AppHost(bool termsAccepted, SensorType sensorType)
        {
            using (var ready = new ManualResetEventSlim())
            {
                _thread = new Thread(() =>
                {
                    try
                    {
                        Looper.PrepareMainLooper();
                        _main = new Handler(Looper.MainLooper);
                        ready.Set();
                        Looper.Loop();
                    }
                    catch (Exception e)
                    {
                        _crash = e;
                        ready.Set();
                    }
                }) { IsBackground = true, Name = "main" };
                _thread.Start();
                ready.Wait();
            }
            Assert.True(_main != null, "no main looper: " + _crash?.Message);
            _servicesBefore = new Dictionary<Type, object>(Services);
            Started(app =>
            {
                // Forms registers the [assembly: Dependency] types of the assemblies loaded at its
                // Init, and the launcher loads the head's assembly before; here it may come later.
                var register = typeof(DependencyService).GetMethods().Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 1);
                foreach (var dependency in typeof(MainActivity).Assembly.GetCustomAttributesData().Where(a => a.AttributeType == typeof(DependencyAttribute)))
                {
                    register.MakeGenericMethod((Type)dependency.ConstructorArguments[0].Value).Invoke(null, null);
                }
                foreach (var service in _headServices ?? new Dictionary<Type, object> { [typeof(ILocalStorage)] = new LocalStorage() })
                {
                    Services[service.Key] = service.Value;
                }
                // What the install's settings say when the app starts.
                GlobalValues.App = AppType.SmartRock;
                AppProperties.Instance().Environment = "Production";
                AppProperties.Instance().IsTermAndConditionAccepted = termsAccepted;
                AppProperties.Instance().SensorType = (int)sensorType;
                AppProperties.Instance().IsLoggedOut = false;
                AppProperties.Instance().IsLoginShow = false;
                Account.Current.CopyFrom(new Account(AccountType.Anonymous));
                // What the home screen's icon sends.
                Run(() => Android.App.Application.Context.StartActivity(new Intent(Intent.ActionMain)
                    .AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask)));
            });
        }

        /// <summary>
        /// Runs the steps that bring the started app to where a test begins; if one fails, the
        /// app is ended before the failure is reported.
        /// </summary>
        public AppHost Started(Action<AppHost> steps)
        {
            try
            {
                steps(this);
                return this;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        static Dictionary<Type, object> Services
            => (Dictionary<Type, object>)typeof(ServiceLocator).GetField("_services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// Runs the step on the main thread once the work queued before it is done.
        /// </summary>
        public T Run<T>(Func<T> step)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _main.Post(() =>
                {
                    try { result = step(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                for (var waited = 0; !done.Wait(50); waited += 50)
                {
                    Assert.True(_crash == null, "the app crashed: " + _crash);
                    Assert.True(waited < TimeoutMs, "the main thread is busy");
                }
            }
            if (error != null) throw new Exception("the step threw", error);
            return result;
        }

        public void Run(Action step) => Run(() => { step(); return true; });

        /// <summary>
        /// Waits until the screen shows what the condition asks for.
        /// </summary>
        public void Until(Func<bool> condition, string what)
        {
            for (var waited = 0; !Run(condition); waited += 50)
            {
                Assert.True(waited < TimeoutMs, "never " + what + "; on top: " + Run(() => Top()?.GetType().Name));
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The page the user sees: the last modal page or the main page, down through navigation
        /// pages and the side menu's page (the menu when it is open).
        /// </summary>
        public static Page Top()
        {
            var app = Application.Current;
            var page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case FlyoutPage flyout:
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    default:
                        return page;
                }
            }
        }

        /// <summary>
        /// The visible elements on the page, in the order they are drawn.
        /// </summary>
        public static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible) yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                foreach (var inner in Visible(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// A finger's tap on what shows the text: a button, or the tappable view around a label.
        /// </summary>
        public static void Tap(string text)
        {
            var shown = Visible(Top()).FirstOrDefault(e => e is Button button && button.Text == text || e is Label label && label.Text == text);
            Assert.True(shown != null, "no \"" + text + "\" on " + Top()?.GetType().Name);
            if (shown is Button tapped)
            {
                tapped.SendClicked();
                return;
            }
            for (Element e = shown; e != null; e = e.Parent)
            {
                var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps?.Count > 0)
                {
                    taps.ForEach(t => t.SendTapped((View)e));
                    return;
                }
            }
            Assert.Fail("\"" + text + "\" cannot be tapped");
        }

        /// <summary>
        /// A finger's tap on the row of a list on the page that shows the text.
        /// </summary>
        public static void TapRow(string text)
        {
            foreach (var list in Visible(Top()).OfType<ListView>())
            {
                var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (var i = 0; i < cells.Count; i++)
                {
                    if ((cells[i].BindingContext as TextMenuItem)?.Title == text)
                    {
                        list.NotifyRowTapped(i, cells[i]);
                        return;
                    }
                }
            }
            Assert.Fail("no row \"" + text + "\" on " + Top()?.GetType().Name);
        }

        public void Dispose()
        {
            try
            {
                if (_crash == null && _thread.IsAlive)
                {
                    Run(() => ActivityThread.CurrentActivity?.Finish());
                    Run(() => { });
                }
            }
            finally
            {
                Looper.MainLooper?.Quit();
                _thread.Join(TimeoutMs);
                typeof(Looper).GetProperty(nameof(Looper.MainLooper)).SetValue(null, null);
                // After a crash the activity is still there; without a main looper it finishes at once.
                try { ActivityThread.CurrentActivity?.Finish(); } catch { }
                _headServices ??= Services.Where(s => !_servicesBefore.TryGetValue(s.Key, out var before) || before != s.Value).ToDictionary(s => s.Key, s => s.Value);
                Services.Clear();
                foreach (var service in _servicesBefore)
                {
                    Services[service.Key] = service.Value;
                }
            }
        }
    }
}
