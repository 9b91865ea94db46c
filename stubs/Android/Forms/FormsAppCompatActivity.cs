// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and its Platform: shows the
// application's main page (and the modal pages pushed over it) by building the renderers registered
// for their elements with the activity as Context, lays the pages out at the screen size in dp
// (again when the configuration changes), sends Appearing/Disappearing, and routes the back button
// to the page, finishing the activity when the page does not handle it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Host;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Derives from Activity here, whereas Xamarin.Forms' FormsAppCompatActivity derives from
    /// AndroidX's AppCompatActivity, so members that come from AppCompat are not inherited.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Xamarin.Forms.Application _application;
        private FormsPlatform _platform;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            if (_application != null)
                _application.PropertyChanged -= OnApplicationPropertyChanged;
            _platform?.Dispose();
            _application = application;
            _platform = new FormsPlatform(this, application);
            application.PropertyChanged += OnApplicationPropertyChanged;
            SetContentView(_platform.Root);
            _platform.SetMainPage(application.MainPage);
        }

        private void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                _platform?.SetMainPage(_application.MainPage);
        }

        public override void OnBackPressed()
        {
            if (_platform != null && _platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            Phone.OnScreenChanged();
            _platform?.LayoutPages();
        }

        protected override void OnDestroy()
        {
            if (_application != null)
                _application.PropertyChanged -= OnApplicationPropertyChanged;
            _platform?.Dispose();
            _platform = null;
            base.OnDestroy();
        }
    }

    /// <summary>The pages on the activity's screen, their renderers, and the modal navigation.</summary>
    internal sealed class FormsPlatform : IPlatform, INavigation, IDisposable
    {
        private readonly FormsAppCompatActivity _activity;
        private readonly Application _application;
        private readonly List<Page> _modals = new List<Page>();
        private readonly Dictionary<Page, List<(VisualElement Element, IVisualElementRenderer Renderer)>> _renderers = new Dictionary<Page, List<(VisualElement, IVisualElementRenderer)>>();
        private Page _page;

        public FormsPlatform(FormsAppCompatActivity activity, Application application)
        {
            _activity = activity;
            _application = application;
            Root = new global::Android.Widget.FrameLayout(activity);
            application.NavigationProxy.Inner = this;
        }

        /// <summary>The activity's content view: the native views of the pages' renderers.</summary>
        public global::Android.Views.ViewGroup Root { get; }

        private Page Top => _modals.Count > 0 ? _modals[_modals.Count - 1] : _page;

        public void SetMainPage(Page page)
        {
            if (page == _page)
                return;
            if (_page != null)
            {
                _page.SendDisappearing();
                Remove(_page);
            }
            _page = page;
            if (page == null)
                return;
            Show(page);
            if (_modals.Count == 0)
                page.SendAppearing();
        }

        /// <summary>Enables the page's elements for the platform, builds their renderers and lays it out.</summary>
        private void Show(Page page)
        {
            page.Platform = this;
            var renderers = new List<(VisualElement, IVisualElementRenderer)>();
            _renderers[page] = renderers;
            // Builds a renderer for every visual element of the page in one pass and nests each
            // renderer's view under the nearest ancestor's renderer view; in Xamarin.Forms the
            // platform builds only the page's renderer, and each renderer builds the renderers of
            // its children.
            foreach (var element in new Element[] { page }.Concat(page.Descendants()).OfType<VisualElement>())
            {
                element.IsPlatformEnabled = true;
                var handlerType = Registrar.Registered.GetHandlerType(element.GetType());
                if (handlerType == null || !typeof(IVisualElementRenderer).IsAssignableFrom(handlerType))
                    continue;
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(handlerType, (global::Android.Content.Context)_activity);
                var parent = renderers.LastOrDefault(r => IsAncestor(r.Item1, element)).Item2;
                ((parent?.View as global::Android.Views.ViewGroup) ?? Root).AddView(renderer.View);
                renderers.Add((element, renderer));
                Phone.Report("forms", $"{handlerType.Name} for {element.GetType().Name}");
                renderer.SetElement(element);
            }
            Layout(page);
        }

        private static bool IsAncestor(Element ancestor, Element element)
        {
            for (var parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (parent == ancestor)
                    return true;
            }
            return false;
        }

        private void Remove(Page page)
        {
            if (!_renderers.TryGetValue(page, out var renderers))
                return;
            _renderers.Remove(page);
            for (int i = renderers.Count - 1; i >= 0; i--)
            {
                renderers[i].Renderer.View.Parent?.RemoveView(renderers[i].Renderer.View);
                renderers[i].Renderer.Dispose();
            }
        }

        private static void Layout(Page page)
        {
            // Pages get the whole screen size in dp, with nothing taken off for system or action
            // bars, whereas Xamarin.Forms lays pages out at the size Android gives its root view.
            page.Layout(new Rectangle(0, 0, Phone.ScreenWidthNow / Phone.ScreenDensity, Phone.ScreenHeightNow / Phone.ScreenDensity));
        }

        public void LayoutPages()
        {
            if (_page != null)
                Layout(_page);
            foreach (var modal in _modals)
                Layout(modal);
        }

        /// <summary>The top modal page handles back, or is popped; else the main page handles it.</summary>
        public bool SendBackButtonPressed()
        {
            if (_modals.Count > 0)
            {
                if (!_modals[_modals.Count - 1].SendBackButtonPressed())
                    _application.NavigationProxy.PopModalAsync();
                return true;
            }
            return _page?.SendBackButtonPressed() ?? false;
        }

        public void Dispose()
        {
            foreach (var page in _renderers.Keys.ToList())
                Remove(page);
            if (_application.NavigationProxy.Inner == this)
                _application.NavigationProxy.Inner = null;
        }

        /// <summary>A text-only measure of elements that have no native view here.</summary>
        internal static SizeRequest MeasureNative(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint;
            switch (view)
            {
                case ActivityIndicator _:
                    return new SizeRequest(new Size(48, 48));
                case Label label:
                    return MeasureText(label.FormattedText?.ToString() ?? label.Text, label.FontSize, width, 0);
                case Button button:
                    var size = MeasureText(button.Text, button.FontSize, width - 32, 0).Request;
                    return new SizeRequest(new Size(size.Width + 32, Math.Max(48, size.Height + 28)));
                default:
                    double w = double.IsInfinity(widthConstraint) ? 40 : widthConstraint;
                    double h = double.IsInfinity(heightConstraint) ? 40 : heightConstraint;
                    return new SizeRequest(new Size(w, h), new Size(40, 40));
            }
        }

        private static SizeRequest MeasureText(string text, double fontSize, double width, double padding)
        {
            if (string.IsNullOrEmpty(text))
                return new SizeRequest(new Size(0, 0));
            // Sizes are estimated from the font size instead of being measured from a native view
            // as Xamarin.Forms does: a 20-point label given 100 dp gets 11 dp per character and 9
            // characters per line, so eleven characters take two 24 dp lines and measure 100 by
            // 48.
            double charWidth = fontSize * 0.55;
            double lineHeight = fontSize * 1.2;
            int charsPerLine = Math.Max(1, (int)(width / charWidth));
            int lines = text.Split('\n').Sum(line => Math.Max(1, (int)Math.Ceiling(line.Length / (double)charsPerLine)));
            double textWidth = Math.Min(width, text.Split('\n').Max(line => line.Length) * charWidth);
            return new SizeRequest(new Size(textWidth + padding, lines * lineHeight + padding));
        }

        SizeRequest IPlatform.GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            MeasureNative(view, widthConstraint, heightConstraint);

        // INavigation: the modal stack; page stacks need a NavigationPage, as on Android.
        public IReadOnlyList<Page> ModalStack => _modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

        /// <summary>
        /// Completes at once and ignores animated, whereas Xamarin.Forms' Android platform can
        /// animate the push and completes its task only afterwards.
        /// </summary>
        public Task PushModalAsync(Page modal, bool animated)
        {
            var covered = Top;
            _modals.Add(modal);
            Phone.Report("forms", $"modal page {modal.GetType().Name} shown");
            Show(modal);
            covered?.SendDisappearing();
            modal.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var modal = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Phone.Report("forms", $"modal page {modal.GetType().Name} closed");
            modal.SendDisappearing();
            Remove(modal);
            Top?.SendAppearing();
            return Task.FromResult(modal);
        }

        public void InsertPageBefore(Page page, Page before) => throw NeedsNavigationPage(nameof(InsertPageBefore));

        public Task<Page> PopAsync() => throw NeedsNavigationPage(nameof(PopAsync));

        public Task<Page> PopAsync(bool animated) => throw NeedsNavigationPage(nameof(PopAsync));

        public Task PopToRootAsync() => throw NeedsNavigationPage(nameof(PopToRootAsync));

        public Task PopToRootAsync(bool animated) => throw NeedsNavigationPage(nameof(PopToRootAsync));

        public Task PushAsync(Page page) => throw NeedsNavigationPage(nameof(PushAsync));

        public Task PushAsync(Page page, bool animated) => throw NeedsNavigationPage(nameof(PushAsync));

        public void RemovePage(Page page) => throw NeedsNavigationPage(nameof(RemovePage));

        private static InvalidOperationException NeedsNavigationPage(string method) =>
            new InvalidOperationException($"{method} is not supported globally on Android, please use a NavigationPage.");
    }
}
