using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Core.Authentication.CloudAuthenticationServices;
using Core.Authentication.Model;
using Core.Authentication.Services;
using Core.DAL.APICloudServices;
using Core.Utility;
using Core.Utility.Messages;
using Core.Utility.Properties;
using Core.Utility.Services;
using Xamarin.Forms;
using Xunit;

namespace Tests.SharedCode
{
    /// <summary>
    /// Headless Forms (the Android stand-in's Forms.Init) and the app's App with its resources, made
    /// once per process, so that the scenes' pages can be built as the app builds them.
    /// </summary>
    public class SceneFixture
    {
        static readonly object Gate = new object();

        public SceneFixture()
        {
            lock (Gate)
            {
                // DBResourceManager makes its Realm configurations once per process, in the data
                // folder of that moment: the DAL tests' folder, whichever test class comes first.
                RuntimeHelpers.RunClassConstructor(typeof(Tests.CoreDAL.DALTests).TypeHandle);

                // The launcher loads the head's assembly before Forms.Init registers its exported
                // renderers and effects.
                RuntimeHelpers.RunClassConstructor(typeof(global::SharedCode.Launcher.MainActivity).TypeHandle);

                // Without a main looper the main thread is the context of Init: none, so work sent
                // to the main thread runs at once.
                var context = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(null);
                Forms.Init(Android.App.Application.Context, null);
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// What the head sets before a scene opens: the services, a guest account on the local
        /// environment, the app's resources and a root page to navigate from.
        /// </summary>
        public static void Start(FakeCloud cloud = null)
        {
            TestSetup.Services();
            AppProperties.Instance().Environment = "Local";
            AppProperties.Instance().LocalApiBaseUrl = "127.0.0.1";
            AppSettingValues.SetUnit(UnitType.Metric);
            GlobalValues.IsMockup = false;
            GlobalValues.App = AppType.SmartRock;
            Account.Current.CopyFrom(new Account(AccountType.Anonymous));
            if (!(Application.Current is Core.UI.App))
            {
                Application.Current = new Core.UI.App();
            }
            var navigation = Application.Current.MainPage?.Navigation;
            while (navigation?.ModalStack.Count > 0)
            {
                navigation.PopModalAsync(false);
            }
            // A plain root page, without the side menu's page (MainPage) of an earlier start.
            Application.Current.MainPage = new NavigationPage(new ContentPage());
            Core.UI.Views.MainPage.mainPage = null;
            ServiceLocator.RegisterService<IHttpMessageHandlerFactory>(cloud ?? new FakeCloud());
            ServiceLocator.RegisterService<ICloudAuthenticationServiceManager>(CloudServiceManager.Current);
            CloudServiceManager.Current.UpdateHttpClientServices();
        }

        /// <summary>
        /// A signed-in user whose role gives no right to edit (no permissions at all).
        /// </summary>
        public static void SignInAsViewer()
        {
            Account.Current.CopyFrom(new Account(AccountType.Extended) { UUID = "viewer-1", UserName = "viewer", IsAnonymous = false });
            Assert.False(Account.Current.EditGranted);
        }

        /// <summary>
        /// Waits for the app's background work (network tasks run on the thread pool) to show its
        /// result.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            for (var waited = 0; !condition() && waited < 15000; waited += 20)
            {
                await Task.Delay(20);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// The app's own recording navigation service (ViewNavigationServiceMock) on a root page:
        /// the key and values of the last route the code took.
        /// </summary>
        public static ViewNavigationServiceMock Navigation()
        {
            var navigation = new ViewNavigationServiceMock();
            navigation.SetRootPage();
            ServiceLocator.RegisterService<INavigationService>(navigation);
            return navigation;
        }

        /// <summary>
        /// Pushes the page on the root page, as its opener does, so that its router can navigate.
        /// </summary>
        public static T Push<T>(T page) where T : Page
        {
            Application.Current.MainPage.Navigation.PushAsync(page, false);
            return page;
        }

        /// <summary>
        /// Opens a menu and runs its item with this title. The menu is opened off the test's
        /// context: a head started before in the process (AppHost) still shows each menu in a
        /// dialog that nobody answers here, which the test would wait for.
        /// </summary>
        public static void PickMenuItem(Action open, string title)
        {
            using var log = new MessageLog();
            Task.Run(open).Wait();
            var menu = log.Messages.Last(message => message.MenuItems != null);
            menu.MenuItems.Single(item => item.Title == title).Command.Execute(null);
        }

        /// <summary>
        /// Answers OK to the confirm dialog the app opens.
        /// </summary>
        public static async Task ConfirmAsync()
        {
            await Until(() => UserDialogs.Open.Any(dialog => dialog.Kind == "confirm"));
            Assert.True(UserDialogs.Open.Last(dialog => dialog.Kind == "confirm").Answer("1"));
        }

        /// <summary>
        /// Lets a second pass since the last tap: MultipleTapReceiver drops a tap within a second
        /// of the one before.
        /// </summary>
        public static Task NextTap()
        {
            return Task.Delay(1000);
        }

        /// <summary>
        /// Waits for a dialog or toast with the text of the key.
        /// </summary>
        public static Task Shown(string key)
        {
            var text = StringService.GetLocalizedString(key);
            return Until(() => UserDialogs.Open.Any(dialog => dialog.Title == text || dialog.Message == text));
        }

        /// <summary>
        /// The toasts and alerts that an action opened (title and message), closed again.
        /// </summary>
        public static List<string> DialogsDuring(Action action)
        {
            var before = UserDialogs.Open.ToList();
            action();
            var opened = UserDialogs.Open.Except(before).ToList();
            opened.ForEach(dialog => dialog.Close());
            return opened.Select(dialog => string.Join("\n", new[] { dialog.Title, dialog.Message }.Where(text => !string.IsNullOrEmpty(text)))).ToList();
        }
    }

    /// <summary>
    /// The app's messages to the user ("message" on the MessagingCenter, without the error traces
    /// of its logger) sent while it listens.
    /// </summary>
    public sealed class MessageLog : IDisposable
    {
        public readonly List<Message> Messages = new List<Message>();

        public MessageLog()
        {
            MessagingCenter.Subscribe<object, Message>(this, Message.KeyMessage, (sender, message) =>
            {
                if (message.Type != MessageType.ErrorTrace)
                {
                    Messages.Add(message);
                }
            });
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<object, Message>(this, Message.KeyMessage);
        }
    }

    /// <summary>
    /// An in-test cloud: answers each path with the status and body given for it (404 otherwise)
    /// and keeps the requests.
    /// </summary>
    public class FakeCloud : HttpMessageHandler, IHttpMessageHandlerFactory
    {
        public readonly Dictionary<string, (HttpStatusCode Status, string Body)> Answers = new Dictionary<string, (HttpStatusCode, string)>();
        public readonly List<(string Path, string Body)> Requests = new List<(string, string)>();

        public HttpMessageHandler GetHttpMessageHandler(Func<Task<Token>> getToken, Func<Task> removeToken)
        {
            return this;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var path = request.RequestUri.AbsolutePath;
            var body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
            lock (Requests)
            {
                Requests.Add((path, body));
            }
            var answer = Answers.TryGetValue(path, out var found) ? found : (HttpStatusCode.NotFound, "");
            return new HttpResponseMessage(answer.Item1)
            {
                RequestMessage = request,
                Content = new StringContent(answer.Item2, Encoding.UTF8, "application/json")
            };
        }
    }
}
