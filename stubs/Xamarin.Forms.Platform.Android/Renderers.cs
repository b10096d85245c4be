// Stand-in for the renderer and effect base classes of Xamarin.Forms on Android: a renderer is a
// native view group for a Forms element, keeps its native control, follows the element's property
// changes and hosts the element's platform effects. The date and time pickers' renderers open
// their picker dialogs.
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms.Internals;
using AContext = global::Android.Content.Context;
using AView = global::Android.Views.View;
using AViewGroup = global::Android.Views.ViewGroup;
using AButton = global::Android.Widget.Button;
using AListView = global::Android.Widget.ListView;
using AColor = global::Android.Graphics.Color;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        VisualElementTracker Tracker { get; }
        AViewGroup ViewGroup { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public class FormsViewGroup : AViewGroup
    {
        public FormsViewGroup(AContext context) : base(context) { }
    }

    // Places the renderer's view where the element's bounds are (dp turned into pixels).
    public class VisualElementTracker : IDisposable
    {
        readonly IVisualElementRenderer renderer;

        public VisualElementTracker(IVisualElementRenderer renderer)
        {
            this.renderer = renderer;
        }

        /// <summary>
        /// Only places the view at the element's bounds. The Xamarin.Forms tracker also applies the
        /// element's opacity, rotation, scale, translation and visibility to the native view.
        /// </summary>
        public void UpdateLayout()
        {
            var element = renderer.Element;
            if (element == null) return;
            var density = renderer.View.Context?.Resources.DisplayMetrics.Density ?? 1f;
            var b = element.Bounds;
            renderer.View.Layout((int)(b.X * density), (int)(b.Y * density), (int)((b.X + b.Width) * density), (int)((b.Y + b.Height) * density));
        }

        /// <summary>
        /// Empty in this stub. The Xamarin.Forms tracker's Dispose unhooks the handlers it placed
        /// on its renderer and element.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TElement : VisualElement
    {
        protected VisualElementRenderer(AContext context) : base(context) { }

        public TElement Element { get; private set; }

        public VisualElementTracker Tracker { get; private set; }

        public AViewGroup ViewGroup => this;

        public AView View => this;

        VisualElement IVisualElementRenderer.Element => Element;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>
        /// Builds no renderers for the element's children here; in this stub PageRenderer adds them
        /// instead. In Xamarin.Forms, SetElement loads the children's renderers through a packager.
        /// </summary>
        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
            {
                old.PropertyChanged -= OnElementPropertyChanged;
                old.EffectControlProvider = null;
            }
            Element = element;
            Tracker ??= new VisualElementTracker(this);
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            if (element != null)
            {
                UpdateBackgroundColor();
                // Attaching the effects last gives them the native control made above.
                element.EffectControlProvider = this;
            }
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName) UpdateBackgroundColor();
        }

        void UpdateBackgroundColor()
        {
            if (Element.BackgroundColor != Color.Default) SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }

        public void UpdateLayout() => Tracker?.UpdateLayout();

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(EffectControl);
            }
        }

        internal virtual AView EffectControl => this;
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context) { }

        public TNativeView Control { get; private set; }

        internal override AView EffectControl => (AView)Control ?? this;

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            if (control != null)
            {
                AddView(control);
                control.Layout(0, 0, Width, Height);
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            Control?.Layout(0, 0, right - left, bottom - top);
        }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(AContext context) : base(context) { }
    }

    public abstract class EntryRendererBase<TControl> : ViewRenderer<Entry, TControl> where TControl : global::Android.Widget.EditText
    {
        protected EntryRendererBase(AContext context) : base(context) { }

        protected abstract TControl CreateNativeControl();

        /// <summary>
        /// Text goes only from the Entry to the control, so typing in the native box leaves
        /// Entry.Text unchanged here. The Xamarin.Forms renderer writes edits back and also follows
        /// placeholder, colour, keyboard and other properties.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(CreateNativeControl());
            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName && Control != null) Control.Text = Element.Text;
        }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(AContext context) : base(context) { }

        [Obsolete("Use EntryRenderer(Context) instead.")]
        public EntryRenderer() : base(Forms.Context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public abstract class EditorRendererBase<TControl> : ViewRenderer<Editor, TControl> where TControl : global::Android.Widget.EditText
    {
        protected EditorRendererBase(AContext context) : base(context) { }

        protected abstract TControl CreateNativeControl();

        /// <summary>
        /// As with entries, edits in the native box do not reach Editor.Text in this stub, unlike
        /// in Xamarin.Forms.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(CreateNativeControl());
            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Editor.TextProperty.PropertyName && Control != null) Control.Text = Element.Text;
        }
    }

    public class EditorRenderer : EditorRendererBase<FormsEditText>
    {
        public EditorRenderer(AContext context) : base(context) { }

        [Obsolete("Use EditorRenderer(Context) instead.")]
        public EditorRenderer() : base(Forms.Context) { }

        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    // A tap on the native button clicks the Forms button.
    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(AContext context) : base(context) { }

        /// <summary>
        /// Follows only Text here. The Xamarin.Forms button renderer also maps image, font, colours
        /// and border, and reports presses and releases.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null)
            {
                var button = new AButton(Context);
                button.Click += (s, a) => ((IButtonController)Element)?.SendClicked();
                SetNativeControl(button);
            }
            Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName && Control != null) Control.Text = Element.Text;
        }
    }

    public class TableViewRenderer : ViewRenderer<TableView, AListView>
    {
        public TableViewRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
            base.OnElementChanged(e);
            // The list gets no adapter here, so it shows none of the table's cells; their views
            // are added by PageRenderer instead. The Xamarin.Forms renderer fills the list from
            // the table's sections.
            if (e.NewElement != null && Control == null) SetNativeControl(new AListView(Context));
        }
    }

    // A date or time picker: a focus request opens its picker dialog, which the host shows as a
    // prompt and the user answers with the value (or cancels); the answer sets the value and the
    // dialog's closing unfocuses the picker, as Android's picker dialogs do.
    public abstract class PickerDialogRenderer<TElement> : ViewRenderer<TElement, AView> where TElement : View
    {
        protected PickerDialogRenderer(AContext context) : base(context) { }

        protected abstract string Title { get; }

        protected abstract string Format { get; }

        protected abstract string Value { get; }

        // Sets the answered value; false when the answer is not one.
        protected abstract bool SetValue(string answer);

        protected override void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null) e.OldElement.FocusChangeRequested -= OnFocusChangeRequested;
            if (e.NewElement != null) e.NewElement.FocusChangeRequested += OnFocusChangeRequested;
        }

        async void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            e.Result = true;
            if (!e.Focus) return;
            var element = Element;
            var controller = (IVisualElementController)element;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            Element parent = element;
            while (parent != null && !(parent is Page)) parent = parent.Parent;
            string answer;
            do
            {
                var prompt = new PromptArguments(Title, null, "OK", "Cancel", Format, -1, Keyboard.Default, Value);
                MessagingCenter.Send((Page)parent ?? Application.Current.MainPage, Page.PromptSignalName, prompt);
                answer = await prompt.Result.Task;
            }
            while (answer != null && !SetValue(answer.Trim()));
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }
    }

    public class DatePickerRenderer : PickerDialogRenderer<DatePicker>
    {
        public DatePickerRenderer(AContext context) : base(context) { }

        protected override string Title => "Date";

        protected override string Format => "yyyy-MM-dd";

        protected override string Value => Element.Date.ToString("yyyy-MM-dd");

        protected override bool SetValue(string answer)
        {
            if (!DateTime.TryParse(answer, out var date)) return false;
            Element.Date = date.Date;
            return true;
        }
    }

    public class TimePickerRenderer : PickerDialogRenderer<TimePicker>
    {
        public TimePickerRenderer(AContext context) : base(context) { }

        protected override string Title => "Time";

        protected override string Format => "HH:mm";

        protected override string Value => Element.Time.ToString(@"hh\:mm");

        protected override bool SetValue(string answer)
        {
            if (!TimeSpan.TryParse(answer, out var time) || time < TimeSpan.Zero || time.Days > 0) return false;
            Element.Time = time;
            return true;
        }
    }

    // A page appears when its view is attached to the window and disappears when detached. The
    // views of a content page that have an exported renderer get it, as children of the page's view.
    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement is ContentPage oldPage)
            {
                oldPage.DescendantAdded -= OnDescendantAdded;
                oldPage.DescendantRemoved -= OnDescendantRemoved;
            }
            if (e.NewElement is ContentPage page)
            {
                page.DescendantAdded += OnDescendantAdded;
                page.DescendantRemoved += OnDescendantRemoved;
                AddRenderers(page);
            }
        }

        // A table's cells are no logical children: their views are walked, again whenever the
        // table's sections or cells change.
        void AddRenderers(Element element)
        {
            var children = ((IElementController)element).LogicalChildren.AsEnumerable();
            if (element is TableView table)
            {
                ((ITableViewController)table).ModelChanged -= OnTableModelChanged;
                ((ITableViewController)table).ModelChanged += OnTableModelChanged;
                if (table.Root != null)
                    children = children.Concat(table.Root.SelectMany(section => section).OfType<ViewCell>().Select(cell => cell.View).Where(view => view != null));
            }
            foreach (var child in children.Where(child => !(child is Page)).ToList())
            {
                AddRenderer(child);
                AddRenderers(child);
            }
        }

        /// <summary>
        /// Every descendant's renderer becomes a direct child of the page's view in this stub. In
        /// Xamarin.Forms, each layout's renderer hosts the renderers of its own children.
        /// </summary>
        void AddRenderer(Element element)
        {
            if (element is VisualElement view && !(view is Page) && Registrar.Registered.GetHandlerTypeForObject(view) != null
                && Platform.GetRenderer(view)?.View.Parent != this)
                AddView(Platform.GetOrCreateRenderer(view, Context).View);
        }

        void OnTableModelChanged(object sender, EventArgs e) => AddRenderers((Element)sender);

        void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            AddRenderer(e.Element);
            if (e.Element is TableView) AddRenderers(e.Element);
        }

        void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement view && Platform.GetRenderer(view)?.View is AView child && child.Parent == this)
                RemoveView(child);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            Element?.SendAppearing();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            Element?.SendDisappearing();
        }
    }

    // A page that shows one child page at a time (NavigationPage, TabbedPage): the current page's
    // renderer is its child, so pushing or popping makes pages appear and disappear.
    sealed class PageContainerRenderer : PageRenderer
    {
        public PageContainerRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            ShowCurrentPage();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "CurrentPage") ShowCurrentPage();
        }

        void ShowCurrentPage()
        {
            RemoveAllViews();
            var current = (Element as IPageContainer<Page>)?.CurrentPage;
            if (current != null) AddView(Platform.GetOrCreateRenderer(current, Context).View);
        }
    }

    // A flyout page has its flyout (in the drawer) and its detail page on show together.
    sealed class FlyoutPageRenderer : PageRenderer
    {
        public FlyoutPageRenderer(AContext context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            ShowPages();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(FlyoutPage.Flyout) || e.PropertyName == nameof(FlyoutPage.Detail) || e.PropertyName == "Master")
                ShowPages();
        }

        void ShowPages()
        {
            RemoveAllViews();
            if (!(Element is FlyoutPage flyoutPage)) return;
            if (flyoutPage.Flyout != null) AddView(Platform.GetOrCreateRenderer(flyoutPage.Flyout, Context).View);
            if (flyoutPage.Detail != null) AddView(Platform.GetOrCreateRenderer(flyoutPage.Detail, Context).View);
        }
    }

    // The renderer of elements that no exported renderer claims.
    sealed class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(AContext context) : base(context) { }
    }

    public static class Platform
    {
        static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached(
            "Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        [Obsolete("Use CreateRendererWithContext(VisualElement, Context) instead.")]
        public static IVisualElementRenderer CreateRenderer(VisualElement element)
            => CreateRendererWithContext(element, Forms.Context);

        // The renderer exported for the element's type ([assembly: ExportRenderer]), else the default one.
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, AContext context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context)
                ?? (element is FlyoutPage ? new FlyoutPageRenderer(context)
                    : element is IPageContainer<Page> ? new PageContainerRenderer(context)
                    : element is Page ? new PageRenderer(context)
                    : (IVisualElementRenderer)new DefaultRenderer(context));
            renderer.SetElement(element);
            SetRenderer(element, renderer);
            return renderer;
        }

        internal static IVisualElementRenderer GetOrCreateRenderer(VisualElement element, AContext context)
        {
            var renderer = GetRenderer(element);
            if (renderer == null) return CreateRendererWithContext(element, context);
            (renderer.View.Parent as AViewGroup)?.RemoveView(renderer.View);
            return renderer;
        }

        public static IVisualElementRenderer GetRenderer(VisualElement bindable)
            => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        // An element with a renderer is on the platform: a page then shows the alerts it was asked
        // for before (Page.DisplayAlert waits for IsPlatformEnabled).
        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value)
        {
            bindable.SetValue(RendererProperty, value);
            bindable.IsPlatformEnabled = value != null;
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            if (self.IsDefault) return AColor.Transparent;
            return new AColor(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));
        }

        public static AColor ToAndroid(this Color self, Color defaultColor)
            => self.IsDefault ? defaultColor.ToAndroid() : self.ToAndroid();

        static int Channel(double value) => (int)Math.Round(Math.Clamp(value, 0, 1) * 255);
    }
}
