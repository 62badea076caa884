// Stand-in for Xamarin.Forms.Platform.Android: runs Xamarin.Forms pages on the stand-in device.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            Device.Info = new Platform.Android.AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(Platform.Android.ExportRendererAttribute) });
        }
    }

}

namespace Xamarin.Forms.Platform.Android
{
    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // Always an empty dictionary in this stub, while Xamarin.Forms fills it with the
            // device styles such as Device.Styles.TitleStyle.
            return new ResourceDictionary();
        }
    }

    class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed sizes and scaling in this stub, whereas Xamarin.Forms reads them from the device's
        /// display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(411, 731);
        public override double ScalingFactor => 2.625;
    }

    class LooperTicker : Ticker
    {
        bool enabled;

        protected override void EnableTimer()
        {
            enabled = true;
            Looper.MainLooper.PostRepeating(TimeSpan.FromMilliseconds(16), () =>
            {
                if (enabled)
                    SendSignals();
                return enabled;
            });
        }

        protected override void DisableTimer()
        {
            enabled = false;
        }
    }

    class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => SynchronizationContext.Current != Looper.MainLooper;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, whereas Xamarin.Forms follows the system's night mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            Looper.MainLooper.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new LooperTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // Throws in this stub, whereas Xamarin.Forms downloads the stream, for example for an
            // image given by a URI.
            throw new NotSupportedException("The device has no network for images.");
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            // Throws here, whereas Xamarin.Forms returns the app's isolated storage.
            throw new NotSupportedException("The device has no isolated storage.");
        }

        /// <summary>
        /// Does nothing in this stub, whereas Xamarin.Forms opens the URI in another app through an
        /// intent.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Looper.MainLooper.PostRepeating(interval, callback);
        }

        public void QuitApplication()
        {
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Every view measures 100 by 40 here, whatever its content or the constraints, whereas
            // Xamarin.Forms measures the native view.
            return new SizeRequest(new Size(100, 40));
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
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

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public class ViewRenderer<TView, TNativeView> : IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            // Only an empty EditText is created here, and none of the Entry's properties, such as
            // Text, reach it, unlike the Xamarin.Forms renderer, which keeps them in step.
            if (Control == null)
                SetNativeControl(new global::Android.Widget.EditText(Context));
            base.OnElementChanged(e);
        }
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }

        /// <summary>
        /// Makes an element and everything below it live on the platform: enabled, and given the
        /// renderer registered for it, as Android does when a page is shown.
        /// </summary>
        internal static void Attach(Element element, Context context)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
                if (GetRenderer(visual) == null)
                {
                    var handler = Registrar.Registered.GetHandlerTypeForObject(visual);
                    if (handler != null && typeof(IVisualElementRenderer).IsAssignableFrom(handler))
                    {
                        var renderer = (IVisualElementRenderer)Activator.CreateInstance(handler, context);
                        renderers.Add(visual, renderer);
                        renderer.SetElement(visual);
                    }
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Attach(child, context);
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity, INavigation
    {
        readonly List<Page> modals = new List<Page>();

        public static int ToolbarResource { get; set; }
        public static int TabLayoutResource { get; set; }

        public Application Application { get; private set; }

        /// <summary>Alerts that the app asked for, the first one showing.</summary>
        public List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        /// <summary>The page a person sees: the top modal page, else the main page.</summary>
        public Page TopPage => modals.Count > 0 ? modals[modals.Count - 1] : Application?.MainPage;

        protected void LoadApplication(Application application)
        {
            Application = application;
            // Alerts only queue up here for AnswerAlert, instead of appearing as dialogs as
            // Xamarin.Forms shows them on Android.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (sender, args) => Alerts.Add(args));
            var appNavigation = (NavigationProxy)((NavigationProxy)application.MainPage.Navigation).Inner;
            appNavigation.Inner = this;
            Show(application.MainPage);
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            base.OnDestroy();
        }

        void Show(Page page)
        {
            Platform.Attach(page, this);
            page.SendAppearing();
        }

        /// <summary>Switches the main page's tab, as a tap on the tab bar does.</summary>
        public void SelectTab(Page tab)
        {
            var tabbed = (TabbedPage)Application.MainPage;
            if (tabbed.CurrentPage == tab)
                return;
            tabbed.CurrentPage?.SendDisappearing();
            tabbed.CurrentPage = tab;
            Show(tab);
        }

        /// <summary>Answers the alert showing with one of its buttons.</summary>
        public bool AnswerAlert(string buttonText)
        {
            if (Alerts.Count == 0)
                return false;
            var alert = Alerts[0];
            if (buttonText != alert.Accept && buttonText != alert.Cancel)
                return false;
            Alerts.RemoveAt(0);
            alert.SetResult(buttonText == alert.Accept && alert.Accept != null);
            return true;
        }

        #region INavigation

        public IReadOnlyList<Page> ModalStack => modals;
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page)
        {
            return PushModalAsync(page, true);
        }

        public Task PushModalAsync(Page page, bool animated)
        {
            TopPage?.SendDisappearing();
            modals.Add(page);
            Show(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            page.SendDisappearing();
            TopPage?.SendAppearing();
            return Task.FromResult(page);
        }

        public void InsertPageBefore(Page page, Page before) => throw new NotSupportedException();
        public Task<Page> PopAsync() => throw new NotSupportedException();
        public Task<Page> PopAsync(bool animated) => throw new NotSupportedException();
        public Task PopToRootAsync() => throw new NotSupportedException();
        public Task PopToRootAsync(bool animated) => throw new NotSupportedException();
        public Task PushAsync(Page page) => throw new NotSupportedException();
        public Task PushAsync(Page page, bool animated) => throw new NotSupportedException();
        public void RemovePage(Page page) => throw new NotSupportedException();

        #endregion
    }
}
