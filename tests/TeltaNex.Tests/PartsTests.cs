/*
 * Exercises the app's small helpers one at a time. Each fact builds the helper directly, or
 * through a Phone, and asserts on what the helper raises, returns or changes. Facts that need the
 * Android activity, Xamarin.Forms or the app's static state wrap their work in a Phone; its
 * constructor resets that state and its Dispose shuts the shell down. The rest run without one.
 * The culture fact saves and restores the thread cultures and clears the Java default locale in a
 * finally block, because both outlive the Phone.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.Accounts;
using Android.Graphics.Drawables;
using Octane.Xamarin.Forms.VideoPlayer;
using Plugin.CurrentActivity;
using TeltaNex.Droid;
using TeltaNex.Droid.Helpers;
using TeltaNex.FrameViewManager;
using TeltaNex.Helpers;
using TeltaNex.Helpers.Orientation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace TeltaNex.Tests
{
    /// <summary>The app's smaller public parts, each through the code that uses it.</summary>
    public class PartsTests
    {
        [Fact]
        public void OrientationPageReportsWidthChangesOnly()
        {
            // The page is a Xamarin.Forms element, so it needs a running Phone. The using block
            // shuts the shell down even when an assertion fails.
            using (new Phone())
            {
                var page = new OrientationContentPage();
                var raised = new List<PageOrientation>();
                page.OnOrientationChanged += (s, e) => raised.Add(e.Orientation);

                // Of the five layouts, only the second (800 wide) and the fifth (back to 400 wide)
                // are expected to raise. Repeating 800x400 raises nothing, and 800x500 changes
                // only the height, so an event comes only when the width changes.
                page.Layout(new Rectangle(0, 0, 400, 800));
                page.Layout(new Rectangle(0, 0, 800, 400));
                page.Layout(new Rectangle(0, 0, 800, 400));
                page.Layout(new Rectangle(0, 0, 800, 500));
                page.Layout(new Rectangle(0, 0, 400, 800));

                Assert.Equal(new[] { PageOrientation.Landscape, PageOrientation.Portrait }, raised);
            }
        }

        [Fact]
        public void RangeCollectionAddsRemovesAndReplaces()
        {
            // The collection starts with one item, so the first AddRange reports NewStartingIndex
            // 1, the old count, as the place where the new items go.
            var collection = new ObservableRangeCollection<int>(new[] { 1 });
            var events = new List<NotifyCollectionChangedEventArgs>();
            collection.CollectionChanged += (s, e) => events.Add(e);

            collection.AddRange(new[] { 2, 3 });
            Assert.Equal(NotifyCollectionChangedAction.Add, events[0].Action);
            Assert.Equal(1, events[0].NewStartingIndex);
            Assert.Equal(new[] { 2, 3 }, events[0].NewItems.Cast<int>());

            // Passing Reset as the notification mode makes this AddRange raise a Reset instead of
            // an Add. Together with the removes and replaces that follow, every event after the
            // first is checked below to be Reset.
            collection.AddRange(new[] { 4 }, NotifyCollectionChangedAction.Reset);
            // Removing 1 and 3 from 1,2,3,4 leaves 2,4. Replace then swaps the whole contents for
            // one item, and ReplaceRange swaps them for the given items.
            collection.RemoveRange(new[] { 1, 3 });
            Assert.Equal(new[] { 2, 4 }, collection);
            collection.Replace(7);
            Assert.Equal(new[] { 7 }, collection);
            collection.ReplaceRange(new[] { 8, 9 });
            Assert.Equal(new[] { 8, 9 }, collection);
            Assert.All(events.Skip(1), e => Assert.Equal(NotifyCollectionChangedAction.Reset, e.Action));

            // Each range method rejects a null collection with ArgumentNullException rather than
            // treating it as empty.
            Assert.Throws<ArgumentNullException>(() => collection.AddRange(null));
            Assert.Throws<ArgumentNullException>(() => collection.RemoveRange(null));
            Assert.Throws<ArgumentNullException>(() => collection.ReplaceRange(null));
        }

        [Fact]
        public void BoolConverterGivesTheSensorState()
        {
            // True maps to On. False maps to Off, and so does null.
            var converter = new BoolToStringConverter();
            Assert.Equal(GlobalSensorState.On, converter.Convert(true, typeof(object), null, CultureInfo.InvariantCulture));
            Assert.Equal(GlobalSensorState.Off, converter.Convert(false, typeof(object), null, CultureInfo.InvariantCulture));
            Assert.Equal(GlobalSensorState.Off, converter.Convert(null, typeof(object), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void VideoResourceGivesTheResourceSource()
        {
            // With no Resource set, the extension gives null. With one set, it gives a
            // ResourceVideoSource carrying the same name. The service provider argument is null in
            // both calls.
            Assert.Null(new VideoResourceExtension().ProvideValue(null));
            var source = Assert.IsType<ResourceVideoSource>(new VideoResourceExtension { Resource = "Intro.mp4" }.ProvideValue(null));
            Assert.Equal("Intro.mp4", source.Resource);
        }

        [Fact]
        public void InformationBoxIsAddedOnceAndRemoved()
        {
            using (new Phone())
            {
                var layout = new StackLayout { Children = { new Label(), new Label() } };
                // Inserts a Frame holding a Label with the given text at index 1, between the two
                // labels, and records it under the key.
                layout.AddInformationBoxToIndex("PartsTestBox", 1, "first");
                var frame = Assert.IsType<Frame>(layout.Children[1]);
                Assert.Equal("first", ((Label)frame.Content).Text);

                // A second add under the same key leaves three children and the first text in
                // place, so one key adds at most one box.
                layout.AddInformationBoxToIndex("PartsTestBox", 0, "second");
                Assert.Equal(3, layout.Children.Count);
                Assert.Equal("first", ((Label)((Frame)layout.Children[1]).Content).Text);

                // An unknown key changes nothing and throws nothing. The known key removes the
                // frame from the layout and the key from FrameViewManager's infoboxDict, which
                // Phone also clears on each start.
                layout.RemoveInformationBox("PartsTestUnknown");
                Assert.Equal(3, layout.Children.Count);
                layout.RemoveInformationBox("PartsTestBox");
                Assert.DoesNotContain(frame, layout.Children);
                Assert.False(FrameViewManager.FrameViewManager.infoboxDict.ContainsKey("PartsTestBox"));
            }
        }

        [Fact]
        public void CultureFollowsTheDeviceLocaleAndTextsComeFromTheResources()
        {
            // Saves both thread cultures as a tuple, because SetLocale below changes both and they
            // would otherwise carry over into later facts on this thread.
            var thread = (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture);
            try
            {
                using (var phone = new Phone())
                {
                    var localize = new Localize();
                    // Sets the Java default locale, then asks Localize for the .NET culture name
                    // it maps to.
                    string CultureOf(string language, string country)
                    {
                        Java.Util.Locale.Default = new Java.Util.Locale(language, country);
                        return localize.GetCurrentCultureInfo().Name;
                    }

                    // en-US is kept whole. The Java language in comes back as id, giving id-ID. ms
                    // with MY comes back as ms alone. A country such as U$ falls back to the
                    // language alone, de. A language such as q$ falls back to en.
                    Assert.Equal("en-US", CultureOf("en", "US"));
                    Assert.Equal("id-ID", CultureOf("in", "ID"));
                    Assert.Equal("ms", CultureOf("ms", "MY"));
                    Assert.Equal("de", CultureOf("de", "U$"));
                    Assert.Equal("en", CultureOf("q$", "US"));

                    // SetLocale sets both the thread's culture and its UI culture.
                    localize.SetLocale(new CultureInfo("de-DE"));
                    Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
                    Assert.Equal("de-DE", Thread.CurrentThread.CurrentUICulture.Name);

                    // Known keys come from the resources, and an unknown key comes back as itself.
                    // The screen check ties the dim button's text to the same resource key.
                    Assert.Equal("Yes", DynamicTranslationHelper.GetTranslationString("ConfirmYes"));
                    Assert.Equal("NoSuchKey", DynamicTranslationHelper.GetTranslationString("NoSuchKey"));
                    Assert.Contains("Button #DimScreenButton \"" + DynamicTranslationHelper.GetTranslationString("DimScreenButtonToDimmed") + "\"", phone.Do("screen"));
                }
            }
            finally
            {
                // Clears the locale set by CultureOf. The tuple assignment then puts back both
                // saved cultures.
                Java.Util.Locale.Default = null;
                (Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture) = thread;
            }
        }

        [Fact]
        public void EveryShownEntryHasATransparentBackground()
        {
            // OnSettings opens the Settings tab after the first load. Tapping AccountingLogin
            // shows the two entries, which are then looked up by name.
            using (var phone = Phone.OnSettings())
            {
                phone.Do("tap AccountingLogin");
                var entries = new[] { "usernameEntry", "passwordEntry" }.Select(name => (Entry)phone.Shell.Find(name));
                foreach (var entry in entries)
                {
                    // Each entry's Android renderer must have a GradientDrawable background whose
                    // colour is fully transparent, compared as ARGB integers.
                    var renderer = (EntryRenderer)Platform.GetRenderer(entry);
                    var background = Assert.IsType<GradientDrawable>(renderer.Control.Background);
                    Assert.Equal(Android.Graphics.Color.Transparent.Argb, background.Color.Argb);
                }
            }
        }

        [Fact]
        public void AccountHelperGivesTheGoogleAccounts()
        {
            using (new Phone())
            {
                // With no accounts, GetEmail gives an empty string rather than null, and GetEmails
                // gives an empty list.
                Assert.Equal("", AccountManagerHelper.GetEmail());
                Assert.Empty(AccountManagerHelper.GetEmails());

                var manager = AccountManager.Get(MainActivity.Instance);
                // Only accounts of type com.google count, so the first account, of another type,
                // is skipped. GetEmail gives the first matching account, and GetEmails gives all
                // of them in the order they were added.
                manager.AddAccountExplicitly(new Account("work@example.com", "com.example.mail"), null, null);
                manager.AddAccountExplicitly(new Account("rider@gmail.com", "com.google"), null, null);
                manager.AddAccountExplicitly(new Account("second@gmail.com", "com.google"), null, null);

                Assert.Equal("rider@gmail.com", AccountManagerHelper.GetEmail());
                Assert.Equal(new[] { "rider@gmail.com", "second@gmail.com" }, AccountManagerHelper.GetEmails());
            }
        }

        [Fact]
        public void CurrentActivityFollowsTheActivityBroughtForward()
        {
            using (var phone = new Phone())
            {
                // Right after start, the current activity is the app's main activity.
                Assert.Same(phone.Shell.Activity, CrossCurrentActivity.Current.Activity);

                // Each lifecycle step of another activity (create, then start, then resume) makes
                // it current on its own. The current activity is set back to the shell's between
                // steps so that each step is checked separately.
                var other = new Android.App.Activity();
                other.PerformCreate(null);
                Assert.Same(other, CrossCurrentActivity.Current.Activity);
                CrossCurrentActivity.Current.Activity = phone.Shell.Activity;
                other.PerformStart();
                Assert.Same(other, CrossCurrentActivity.Current.Activity);
                CrossCurrentActivity.Current.Activity = phone.Shell.Activity;
                other.PerformResume();
                Assert.Same(other, CrossCurrentActivity.Current.Activity);
            }
        }
    }
}
