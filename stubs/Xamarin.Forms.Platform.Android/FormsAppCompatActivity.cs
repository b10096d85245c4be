// Stand-in for Xamarin.Forms' FormsAppCompatActivity: hosts a Forms Application in an Android
// activity. The page on top (the main page, or the last modal page) is shown through its page
// renderer as the activity's content, so pages appear when their view is attached to the window
// (after OnResume) and disappear when taken off; the activity's lifecycle becomes the
// application's Start, Sleep and Resume. Back closes an open flyout, else goes to the page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        ModalNavigation modals;
        bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before LoadApplication.");
            if (this.application != null) this.application.PropertyChanged -= OnApplicationPropertyChanged;
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            modals = new ModalNavigation(this);
            application.NavigationProxy.Inner = modals;
            application.PropertyChanged += OnApplicationPropertyChanged;
            ShowTopPage();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(Application.MainPage)) return;
            modals.Clear();
            ShowTopPage();
        }

        void ShowTopPage()
        {
            var page = modals.Top ?? application.MainPage;
            if (page == null) return;
            SetContentView(Platform.GetOrCreateRenderer(page, this).View);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application != null && !started)
            {
                started = true;
                application.SendStart();
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            application?.SendResume();
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        // The Back button goes to the Forms page first; only when it does not handle it does the
        // activity close.
        public override void OnBackPressed()
        {
            var top = modals?.Top ?? application?.MainPage;
            // An open flyout (drawer) closes first, as the flyout page's renderer does.
            if (OpenFlyout(top) is FlyoutPage flyout)
            {
                flyout.IsPresented = false;
                return;
            }
            if (top != null && top.SendBackButtonPressed()) return;
            if (modals?.Top != null)
            {
                application.NavigationProxy.PopModalAsync();
                return;
            }
            base.OnBackPressed();
        }

        static FlyoutPage OpenFlyout(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout:
                    return flyout.IsPresented && !flyout.ShouldShowSplitMode ? flyout : OpenFlyout(flyout.Detail);
                case IPageContainer<Page> container:
                    return OpenFlyout(container.CurrentPage);
                default:
                    return null;
            }
        }

        // The application's modal stack: a pushed page covers the page below it.
        sealed class ModalNavigation : INavigation
        {
            readonly FormsAppCompatActivity activity;
            readonly List<Page> stack = new List<Page>();

            public ModalNavigation(FormsAppCompatActivity activity) { this.activity = activity; }

            public Page Top => stack.Count > 0 ? stack[stack.Count - 1] : null;

            public IReadOnlyList<Page> ModalStack => stack.ToArray();

            public IReadOnlyList<Page> NavigationStack => Array.Empty<Page>();

            public void Clear() => stack.Clear();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                stack.Add(page);
                activity.ShowTopPage();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                var top = Top;
                if (top == null) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
                stack.RemoveAt(stack.Count - 1);
                activity.ShowTopPage();
                return Task.FromResult(top);
            }

            static Exception NotGlobal(string name)
                => new InvalidOperationException(name + " is not supported globally on Android, please use a NavigationPage.");

            public void InsertPageBefore(Page page, Page before) => throw NotGlobal(nameof(InsertPageBefore));
            public Task<Page> PopAsync() => throw NotGlobal(nameof(PopAsync));
            public Task<Page> PopAsync(bool animated) => throw NotGlobal(nameof(PopAsync));
            public Task PopToRootAsync() => throw NotGlobal(nameof(PopToRootAsync));
            public Task PopToRootAsync(bool animated) => throw NotGlobal(nameof(PopToRootAsync));
            public Task PushAsync(Page page) => throw NotGlobal(nameof(PushAsync));
            public Task PushAsync(Page page, bool animated) => throw NotGlobal(nameof(PushAsync));
            public void RemovePage(Page page) => throw NotGlobal(nameof(RemovePage));
        }
    }
}
