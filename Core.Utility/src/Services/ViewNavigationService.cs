/*
 * Maps string keys to page types and navigates by creating page instances through reflection. A
 * stack of NavigationPage holds the root navigation page at the bottom and one per open modal
 * above it. Pushes go to the top one, and GoBack pops inside it before closing the modal.
 * SetRootPage has to run before navigating, since the other methods read the top of that stack.
 * The mock keeps the same members but pushes empty ContentPages titled with the key, records the
 * last key and arguments, and stacks a NavigationPage for every push.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Core.Utility.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Core.Utility.Services
{
    public class ViewNavigationService : INavigationService
    {
        /// <summary>
        /// Registry of keys to page types filled by Configure; one type may sit under several keys,
        /// and then CurrentPageKey returns the first key found.
        /// </summary>
        readonly Dictionary<string, Type> _pagesByKey = new Dictionary<string, Type>();
        /// <summary>
        /// The bottom entry comes from SetRootPage, and each NavigateModalAsync adds one more on
        /// top.
        /// </summary>
        readonly Stack<NavigationPage> _navigationPageStack = new Stack<NavigationPage>();

        /// <summary>
        /// Stack.Peek throws InvalidOperationException while the stack is empty, that is before
        /// SetRootPage has been called.
        /// </summary>
        NavigationPage CurrentNavigationPage
        {
            get { return _navigationPageStack.Peek(); }
        }

        /// <summary>
        /// Takes the type of the visible page and returns the first key mapped to it, or null when
        /// no page is shown or the type is unregistered.
        /// </summary>
        public string CurrentPageKey
        {
            get
            {
                if (CurrentNavigationPage?.CurrentPage == null)
                {
                    return null;
                }

                var pageType = CurrentNavigationPage.CurrentPage.GetType();

                if (!this._pagesByKey.ContainsValue(pageType))
                {
                    return null;
                }

                return this._pagesByKey.First(p => p.Value == pageType).Key;
            }
        }

        readonly List<Page> _pageStack = new List<Page>();

        public ViewNavigationService()
        {
        }

        /// <summary>
        /// Ignores a null key or type. It accepts only types whose direct base class is one of the
        /// five listed, so a page derived two levels from ContentPage gets an ArgumentException.
        /// Registering an existing key replaces its type.
        /// </summary>
        public void Configure(string pageKey, Type pageType)
        {
            if (pageKey != null && _pagesByKey != null && pageType != null)
            {
                Type _type = pageType?.GetTypeInfo().BaseType;
                if (_type.Equals(typeof(ListViewPage)) || _type.Equals(typeof(ModalContentPage)) || _type.Equals(typeof(ContentPage)) || _type.Equals(typeof(MasterDetailPage))
                    || _type.Equals(typeof(CustomNavBarPage)))
                {
                    if (this._pagesByKey.Count > 0 && this._pagesByKey.ContainsKey(pageKey))
                    {
                        this._pagesByKey[pageKey] = pageType;
                    }
                    else
                    {
                        this._pagesByKey.Add(pageKey, pageType);
                    }
                        
                }
                else
                {
                    throw new ArgumentException(string.Format("Page Type cannot be of: {0}. It can only be of type Page", pageType));
                }
            }
            
        }

        /// <summary>
        /// First pops within the current navigation page if it holds more than one page. Otherwise,
        /// if a modal is open, it closes that modal. At the root with a single page it does
        /// nothing.
        /// </summary>
        public async Task GoBack()
        {
            var currentContentPage = CurrentNavigationPage?.Navigation;
            if (currentContentPage?.NavigationStack != null && currentContentPage.NavigationStack.Count > 1)
            {
                await CurrentNavigationPage.PopAsync();
            }
            else
            {
                //Go back from modal Navigation
                if (this._navigationPageStack != null && this._navigationPageStack.Count > 1)
                {
                    // The pop comes first so that CurrentNavigationPage becomes the page that
                    // presented the modal, whose Navigation then closes it.
                    this._navigationPageStack.Pop();
                    await CurrentNavigationPage.Navigation.PopModalAsync();
                }
            }
        }

        public async Task NavigateAsync(string pageKey, params object[] parameters)
        {
            
            var page = GetPage(pageKey, parameters);

            if (page == null)
            {
                return;
            }

            await this.CurrentNavigationPage.Navigation.PushAsync(page);
        }

        public async Task NavigateModalAsync(string pageKey, params object[] parameters)
        {
            var page = GetPage(pageKey, parameters);

            if (page == null)
            {
                return;
            }

            // The modal gets its own NavigationPage and is pushed onto the stack after being
            // shown, so later NavigateAsync calls push inside the modal.
            var modalNavigationPage = new NavigationPage(page);
            await this.CurrentNavigationPage.Navigation.PushModalAsync(modalNavigationPage);
            this._navigationPageStack.Push(modalNavigationPage);
        }

        public async Task NavigateAsync(string pageKey, bool isAnimated, params object[] parameters)
        {
            var page = GetPage(pageKey, parameters);

            if (page == null)
            {
                return;
            }

            await this.CurrentNavigationPage.Navigation.PushAsync(page, isAnimated);
        }

        /// <summary>
        /// Returns null when nothing is registered at all, but throws ArgumentException when other
        /// keys exist and this one is unknown. Non-empty args go to the matching constructor, while
        /// null or empty args use the parameterless one. The "as Page" cast gives null for a
        /// non-Page type, and callers then return quietly.
        /// </summary>
        Page GetPage(string pageKey, object[] args = null)
        {
            if (this._pagesByKey != null && this._pagesByKey.Count > 0)
            {
            //Check if page exist with key
            if (!this._pagesByKey.ContainsKey(pageKey))
            {
                    throw new ArgumentException("No such page: " + pageKey + ". Did you forget to call NavigationService.Configure?");
            }

            var pageType = this._pagesByKey[pageKey];
            Page page = null;

                if (args != null && args.Count() > 0)
            {
                page = Activator.CreateInstance(pageType, args) as Page;
            }
            else
            {
                page = Activator.CreateInstance(pageType) as Page;
            }

            return page;
            }
            return null;
        }

        public Page SetRootPage(string rootPageKey)
        {
            var page = GetPage(rootPageKey);
            if (page == null)
            {
                return null;
            }

            // Clearing drops any recorded modal navigation pages, so the new root is the only
            // entry.
            this._navigationPageStack.Clear();
            var navigationPage = new NavigationPage(page) { BackgroundColor = GTColor.getLannelorBaseColor(), BarTextColor = GTColor.getToolBarTextColor() };
            
            this._navigationPageStack.Push(navigationPage);
            return navigationPage;
        }

        /// <summary>
        /// Enumerating a Stack starts at the top, so the root navigation page set by SetRootPage
        /// is the last element, even while modals are open.
        /// </summary>
        public Page GetRootPage()
        {
            return _navigationPageStack.Last();
        }

        /// <summary>
        /// Pushes the new page, then removes pages from the bottom until it is the only page in the
        /// current navigation stack. For example [A,B] becomes [A,B,C], then [B,C], then [C].
        /// </summary>
        public async Task PushAsyncAsRoot(string rootPageKey, params object[] parameters)
        {
            Page page = null;

            // A call with no extra arguments passes an empty params array rather than null, and
            // GetPage also treats that as parameterless.
            if (parameters == null)
            {
                page = GetPage(rootPageKey);
            }
            else
            {
                page = GetPage(rootPageKey, parameters);
            }           

            if (page == null)
            {
                return;
            }

            await this.CurrentNavigationPage.Navigation.PushAsync(page);

            while (this.CurrentNavigationPage.Navigation.NavigationStack.Count > 1)
            {
                this.CurrentNavigationPage.Navigation.RemovePage(this.CurrentNavigationPage.Navigation.NavigationStack.First());
            }
        }

        /// <summary>
        /// Returns the top NavigationPage itself, not the page shown inside it.
        /// </summary>
        public Page GetCurrentPage()
        {
            return CurrentNavigationPage;
        }
    }

    public class ViewNavigationServiceMock : INavigationService
    {
        private readonly Dictionary<string, Type> _pagesByKey = new Dictionary<string, Type>();
        private readonly Stack<NavigationPage> _navigationPageStack = new Stack<NavigationPage>();
        /// <summary>
        /// CurrentObject and CurrentKey hold the arguments and key of the most recent navigation
        /// call.
        /// </summary>
        public object[] CurrentObject;
        public string CurrentKey;

        public Page RootPage;

        public NavigationPage CurrentNavigationPage
        {
            get { return _navigationPageStack.Peek(); }
        }

        public string CurrentPageKey
        {
            get
            {
                if (CurrentNavigationPage?.CurrentPage == null)
                {
                    return null;
                }

                var pageType = CurrentNavigationPage.CurrentPage.GetType();

                if (!_pagesByKey.ContainsValue(pageType))
                {
                    return null;
                }

                return _pagesByKey.First(p => p.Value == pageType).Key;
            }
        }

        /// <summary>
        /// Looks up the type for the last key and throws KeyNotFoundException if that key was never
        /// configured, such as the default "root" from SetRootPage.
        /// </summary>
        public Type CurrentPageType()
        {
            return _pagesByKey[CurrentKey];
        }

        public void Configure(string pageKey, Type pageType)
        {
            if (this._pagesByKey.ContainsKey(pageKey))
            {
                this._pagesByKey[pageKey] = pageType;
            }
            else
            {
                this._pagesByKey.Add(pageKey, pageType);
            }
        }

        /// <summary>
        /// Pops only this class's own stack and does not touch Xamarin navigation.
        /// </summary>
        public async Task GoBack()
        {
            this._navigationPageStack.Pop();
        }

        Page GetPage(string pageKey, object[] args = null)
        {
            if(this._pagesByKey != null && this._pagesByKey.Count > 0)
            {
            //Check if page exist with key
            if (!this._pagesByKey.ContainsKey(pageKey))
            {
                    throw new ArgumentException("No such page: " + pageKey + ". Did you forget to call NavigationService.Configure?");
            }

            var pageType = this._pagesByKey[pageKey];
            Page page = null;

            // Unlike the real service there is no empty-array check, so an empty args array also
            // goes to the argument-taking CreateInstance overload.
            if (args != null)
            {
                page = Activator.CreateInstance(pageType, args) as Page;
            }
            else
            {
                page = Activator.CreateInstance(pageType) as Page;
            }

            return page;
            }
            return null;
        }

        public async Task PushAsyncAsRoot(string rootPageKey, object[] parameters = null)
        {
            Page page = null;
            
            if (parameters == null)
            {
                page = GetPage(rootPageKey);
            }
            else
            {
                page = GetPage(rootPageKey, parameters);
            }

            if (page == null)
            {
                return;
            }

            await this.CurrentNavigationPage.Navigation.PushAsync(page);

            while (this.CurrentNavigationPage.Navigation.NavigationStack.Count > 1)
            {
                this.CurrentNavigationPage.Navigation.RemovePage(this.CurrentNavigationPage.Navigation.NavigationStack.First());
            }
        }

        /// <summary>
        /// Ignores the key when building the page and always uses an empty ContentPage, which is
        /// also stored in GlobalValues.AppRootPage. The RootPage field is not set here, so
        /// GetRootPage returns whatever was assigned to it directly.
        /// </summary>
        public Page SetRootPage(string rootPageKey = "root")
        {
            var rootPage = new ContentPage();
            GlobalValues.AppRootPage = rootPage;
            this._navigationPageStack.Clear();
            var navigationPage = new NavigationPage(rootPage);
            this._navigationPageStack.Push(navigationPage);
            CurrentKey = rootPageKey;
            return navigationPage;
        }


        public async Task NavigateAsync(string pageKey, bool isAnimated, params object[] parameters)
        {
            CurrentObject = parameters;
            CurrentKey = pageKey;
            var _mockPage = new ContentPage { Title = pageKey};
            var modalNavigationPage = new NavigationPage(_mockPage);

            // Pushes within the current navigation and onto this class's stack, so
            // CurrentNavigationPage becomes the new wrapper.
            await this.CurrentNavigationPage.Navigation.PushAsync(modalNavigationPage);
            this._navigationPageStack.Push(modalNavigationPage);
        }

        /// <summary>
        /// A modal here is an ordinary push, identical to NavigateAsync.
        /// </summary>
        public async Task NavigateModalAsync(string pageKey, params object[] parameters)
        {
            CurrentObject = parameters;
            CurrentKey = pageKey;
            var _mockPage = new ContentPage { Title = pageKey };
            var modalNavigationPage = new NavigationPage(_mockPage);

            await this.CurrentNavigationPage.Navigation.PushAsync(modalNavigationPage);
            this._navigationPageStack.Push(modalNavigationPage);
        }

        public async Task NavigateAsync(string pageKey, params object[] parameters)
        {
            CurrentObject = parameters;
            CurrentKey = pageKey;
            var _mockPage = new ContentPage { Title = pageKey };
            var modalNavigationPage = new NavigationPage(_mockPage);

            await this.CurrentNavigationPage.Navigation.PushAsync(modalNavigationPage);
            this._navigationPageStack.Push(modalNavigationPage);
        }

        public Page GetRootPage()
        {
            return RootPage;
        }

        public Page GetCurrentPage()
        {
            throw new NotImplementedException();
        }

        public Task PopNamedPage(string pageKey)
        {
            throw new NotImplementedException();
        }

    }
}
