// Stand-in for an Android phone: starts the app as Android does and acts out typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TeltaNex.Device
{
    public class DeviceShell
    {
        const int IdleMillis = 300;
        const int MaxMillis = 1000;
        const int NetworkMillis = 10000;

        static int requestsInFlight;

        /// <summary>Counts the HTTP requests sent and not yet answered, from HttpClient's own activities.</summary>
        static readonly System.Diagnostics.ActivityListener httpRequests = new System.Diagnostics.ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref System.Diagnostics.ActivityCreationOptions<System.Diagnostics.ActivityContext> options) => System.Diagnostics.ActivitySamplingResult.PropagationData,
            ActivityStarted = activity => Interlocked.Increment(ref requestsInFlight),
            ActivityStopped = activity => Interlocked.Decrement(ref requestsInFlight)
        };

        static DeviceShell()
        {
            System.Diagnostics.ActivitySource.AddActivityListener(httpRequests);
        }

        static readonly Dictionary<string, SensorType> sensorNames = new Dictionary<string, SensorType>
        {
            { "light", SensorType.Light },
            { "linear", SensorType.LinearAcceleration },
            { "rotation", SensorType.RotationVector },
            { "magnetic", SensorType.MagneticField },
            { "gravity", SensorType.Gravity }
        };

        readonly TextWriter console;
        StringBuilder printed;
        int torchChangesInLastRun;

        public DeviceShell(TextWriter console)
        {
            this.console = console;
        }

        public Looper Looper { get; private set; }
        public Android.App.Application Application { get; private set; }
        public FormsAppCompatActivity Activity { get; private set; }
        public Exception Crash => Looper?.Crash;

        /// <summary>
        /// Starts the app: the [Application] class through its (IntPtr, JniHandleOwnership)
        /// constructor, then the main launcher activity through create, start and resume.
        /// </summary>
        public string Boot()
        {
            printed = new StringBuilder();
            Looper = Looper.Prepare();
            DeviceServices.Reset();
            var types = Assembly.Load("TeltaNex").GetTypes();
            var applicationType = types.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var activityType = types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Looper.Run(() =>
            {
                Application = (Android.App.Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                Application.OnCreate();
                Activity = (FormsAppCompatActivity)Activator.CreateInstance(activityType);
                Activity.PerformCreate(null);
                Activity.PerformStart();
                Activity.PerformResume();
            });
            Settle(MaxMillis);
            return Flush();
        }

        /// <summary>Ends the app as Android does when the activity finishes.</summary>
        public void Shutdown()
        {
            // OnTerminate runs here, though Android never calls it on a production device, where
            // the process is simply killed.
            Looper.Run(() =>
            {
                Activity?.PerformDestroy();
                Application?.OnTerminate();
            });
        }

        public string Execute(string line)
        {
            printed = new StringBuilder();
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0 && Crash == null)
            {
                int wait = MaxMillis;
                try
                {
                    wait = Command(words[0], words.Skip(1).ToArray(), line.Trim());
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Print("cannot do that: " + line.Trim());
                }
                Settle(wait);
            }
            return Flush();
        }

        int Command(string command, string[] args, string line)
        {
            switch (command)
            {
                case "screen":
                    PrintScreen();
                    break;
                case "tabs":
                    var tabbed = (TabbedPage)Activity.Application.MainPage;
                    for (int i = 0; i < tabbed.Children.Count; i++)
                        Print((tabbed.Children[i] == tabbed.CurrentPage ? "* " : "  ") + i + " " + tabbed.Children[i].Title);
                    break;
                case "tab":
                    var pages = ((TabbedPage)Activity.Application.MainPage).Children;
                    var tab = pages.FirstOrDefault(p => p.Title == args[0]) ?? (int.TryParse(args[0], out var index) && index < pages.Count ? pages[index] : null);
                    if (tab == null)
                        Print("no tab " + args[0]);
                    else
                        Looper.Run(() => Activity.SelectTab(tab));
                    break;
                case "tap":
                    Tap(string.Join(" ", args));
                    break;
                case "type":
                    if (FindEnabled<Entry>(args[0]) is Entry entry)
                        foreach (char c in line.Substring(line.IndexOf(args[0], "type".Length, StringComparison.Ordinal) + args[0].Length + 1))
                            Looper.Run(() =>
                            {
                                if ((entry.Text ?? "").Length < entry.MaxLength)
                                    entry.Text = (entry.Text ?? "") + c;
                            });
                    break;
                case "clear":
                    if (FindEnabled<Entry>(args[0]) is Entry cleared)
                        Looper.Run(() => cleared.Text = "");
                    break;
                case "toggle":
                    if (FindEnabled<Switch>(args[0]) is Switch toggled)
                        Looper.Run(() => toggled.IsToggled = args[1] == "on");
                    break;
                case "pick":
                    if (FindEnabled<Picker>(args[0]) is Picker picker)
                        Looper.Run(() => picker.SelectedIndex = int.Parse(args[1], CultureInfo.InvariantCulture));
                    break;
                case "answer":
                    string answer = string.Join(" ", args);
                    bool answered = false;
                    Looper.Run(() => answered = Activity.AnswerAlert(answer));
                    if (!answered)
                        Print("no alert button " + answer);
                    break;
                case "back":
                    // Back only acts while a modal page is shown, and with none it is refused. On
                    // a real phone the press would go to the activity, whose default handling
                    // finishes it.
                    if (Activity.ModalStack.Count == 0)
                        Print("nothing to go back to");
                    else
                        Looper.Run(() =>
                        {
                            if (!Activity.TopPage.SendBackButtonPressed())
                                Activity.Application.MainPage.Navigation.PopModalAsync();
                        });
                    break;
                case "sensor":
                    var values = args.Skip(1).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    Looper.Run(() => DeviceServices.Sensors.Dispatch(sensorNames[args[0]], values));
                    break;
                case "gps" when args[0] == "off":
                    Looper.Run(() => Plugin.Geolocator.CrossGeolocator.Device.LoseFix());
                    break;
                case "gps":
                    double lat = double.Parse(args[0], CultureInfo.InvariantCulture), lng = double.Parse(args[1], CultureInfo.InvariantCulture);
                    Looper.Run(() => Plugin.Geolocator.CrossGeolocator.Device.MoveTo(lat, lng));
                    break;
                case "device":
                    PrintDevice();
                    break;
                case "wait":
                    int millis = int.Parse(args[0], CultureInfo.InvariantCulture);
                    Settle(millis, millis);
                    return 0;
                default:
                    Print("unknown command " + command);
                    break;
            }
            return MaxMillis;
        }

        #region Main thread

        void Settle(int maxMillis, int idleMillis = IdleMillis)
        {
            if (maxMillis > 0)
            {
                int before = DeviceServices.Camera.TorchChanges;
                // The phone is not idle while the app waits for a network answer, as a person waits out
                // a loading box; the pump after the answer runs what the app does with it.
                var network = System.Diagnostics.Stopwatch.StartNew();
                bool waiting;
                do
                {
                    waiting = requestsInFlight > 0;
                    Looper.Pump(maxMillis, idleMillis);
                }
                while (Crash == null && (waiting || requestsInFlight > 0) && network.ElapsedMilliseconds < NetworkMillis);
                torchChangesInLastRun = DeviceServices.Camera.TorchChanges - before;
            }
            if (Crash != null)
            {
                Print("crash: " + Crash);
                return;
            }
            if (Activity.Alerts.Count > 0)
            {
                var alert = Activity.Alerts[0];
                Print("alert: " + alert.Title + " | " + alert.Message + " |" + (alert.Accept != null ? " [" + alert.Accept + "]" : "") + (alert.Cancel != null ? " [" + alert.Cancel + "]" : ""));
            }
        }

        void Print(string text)
        {
            printed.AppendLine(text);
        }

        string Flush()
        {
            var text = printed.ToString();
            console.Write(text);
            console.Flush();
            return text;
        }

        #endregion

        #region Views

        /// <summary>The page a person sees: the top modal page, else the current tab.</summary>
        public Page ShownPage
        {
            get
            {
                var page = Activity.TopPage;
                return page is TabbedPage tabbed ? tabbed.CurrentPage : page;
            }
        }

        static IEnumerable<Element> VisibleTree(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            if (element is Page page)
                foreach (var item in page.ToolbarItems)
                    yield return item;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in VisibleTree(child))
                    yield return descendant;
        }

        static string TextOf(Element element)
        {
            switch (element)
            {
                case Button button: return button.Text;
                case Label label: return label.Text;
                case Entry entry: return entry.Text;
                case MenuItem item: return item.Text;
                case Page page: return page.Title;
                default: return null;
            }
        }

        /// <summary>The first visible view named so by x:Name, by the text it shows, or by its type.</summary>
        public Element Find(string selector)
        {
            return VisibleTree(ShownPage).FirstOrDefault(e => e.StyleId == selector || TextOf(e) == selector || e.GetType().Name == selector);
        }

        T FindEnabled<T>(string selector) where T : VisualElement
        {
            var view = Find(selector) as T;
            if (view == null)
                Print("no " + typeof(T).Name + " " + selector);
            else if (!view.IsEnabled)
                Print(selector + " is disabled");
            else
                return view;
            return null;
        }

        /// <summary>
        /// Only Clicked is raised on the button. A touch on a real phone also raises Pressed before
        /// it and Released, so handlers of those two events do not run from this command.
        /// </summary>
        void Tap(string selector)
        {
            var element = Find(selector);
            if (element is ToolbarItem item)
                Looper.Run(() => ((IMenuItemController)item).Activate());
            else if (FindEnabled<Button>(selector) is Button button)
                Looper.Run(() => ((IButtonController)button).SendClicked());
        }

        void PrintScreen()
        {
            var page = ShownPage;
            foreach (var element in VisibleTree(page))
            {
                int depth = 0;
                for (var parent = element.Parent; parent != null && element != page; parent = parent.Parent, depth++)
                    if (parent == page)
                        break;
                Print(new string(' ', 2 * (element == page ? 0 : depth + 1)) + Describe(element));
            }
        }

        static string Describe(Element element)
        {
            var text = new StringBuilder(element.GetType().Name);
            if (!string.IsNullOrEmpty(element.StyleId) && !(element is Page))
                text.Append(" #").Append(element.StyleId);
            var shown = TextOf(element);
            if (!string.IsNullOrEmpty(shown))
                text.Append(" \"").Append(shown).Append('"');
            if (element is Entry entry && !string.IsNullOrEmpty(entry.Placeholder))
                text.Append(" placeholder \"").Append(entry.Placeholder).Append('"');
            if (element is VisualElement visual && !visual.IsEnabled)
                text.Append(" [disabled]");
            switch (element)
            {
                case Switch toggle:
                    text.Append(toggle.IsToggled ? " [on]" : " [off]");
                    break;
                case Picker picker:
                    text.Append(picker.SelectedIndex < 0 ? " [nothing picked]" : " [picked " + picker.SelectedIndex + " \"" + picker.Items[picker.SelectedIndex] + "\"]");
                    break;
                case ProgressBar bar:
                    text.Append(" [progress " + bar.Progress.ToString("0.00", CultureInfo.InvariantCulture) + "]");
                    break;
                case Frame frame:
                    text.Append(" [background " + ColorName(frame.BackgroundColor) + "]");
                    break;
                case Xamarin.Forms.Maps.Map map:
                    if (map.VisibleRegion != null)
                        text.Append(string.Format(CultureInfo.InvariantCulture, " [region {0:0.00000},{1:0.00000} radius {2:0} m]", map.VisibleRegion.Center.Latitude, map.VisibleRegion.Center.Longitude, map.VisibleRegion.Radius.Meters));
                    var mapView = (Platform.GetRenderer(map) as Xamarin.Forms.Maps.Android.MapRenderer)?.Control;
                    if (mapView != null)
                        text.Append(" [polylines " + string.Join(" ", mapView.GoogleMap.Polylines.Select(p => p.Points.Count + " points")) + "]");
                    break;
            }
            return text.ToString();
        }

        static string ColorName(Color color)
        {
            var named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(Color) && (Color)f.GetValue(null) == color);
            return named?.Name ?? color.ToHex();
        }

        void PrintDevice()
        {
            var camera = DeviceServices.Camera;
            Print("torch: " + (camera.TorchOn ? "on" : "off") + (torchChangesInLastRun > 0 ? " (blinking)" : ""));
            Print("brightness: " + Activity.Window.Attributes.ScreenBrightness.ToString(CultureInfo.InvariantCulture));
            Print("sensors: " + string.Join(" ", DeviceServices.Sensors.RegisteredTypes));
            Print("sounds: " + string.Join(" ", AudioManager.Audio.Manager.Played));
            var geolocator = Plugin.Geolocator.CrossGeolocator.Device;
            Print("geolocator: " + (geolocator.IsListening ? "listening" : "not listening"));
        }

        #endregion
    }
}
