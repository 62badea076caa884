// Stand-in for Android's main looper: the app's single main thread, pumped by the device shell.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : SynchronizationContext
    {
        class Item
        {
            public long Due;
            public long Order;
            public Action Action;
        }

        readonly object gate = new object();
        readonly List<Item> items = new List<Item>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        long order;

        public static Looper MainLooper { get; private set; }

        /// <summary>The first exception that escaped work on the main thread; Android ends the app on it.</summary>
        public Exception Crash { get; private set; }

        public static Looper Prepare()
        {
            // Each call makes a new looper and replaces MainLooper. Android's Looper.prepare
            // throws when the thread already has a looper.
            MainLooper = new Looper();
            return MainLooper;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            PostDelayed(() => d(state), 0);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Current == this)
                d(state);
            else
                Post(d, state);
        }

        public void Post(Action action)
        {
            PostDelayed(action, 0);
        }

        public void PostDelayed(Action action, long delayMillis)
        {
            lock (gate)
            {
                items.Add(new Item { Due = clock.ElapsedMilliseconds + delayMillis, Order = order++, Action = action });
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs callback every interval on the main thread while it returns true.</summary>
        public void PostRepeating(TimeSpan interval, Func<bool> callback)
        {
            long millis = Math.Max(1, (long)interval.TotalMilliseconds);
            Action tick = null;
            tick = () =>
            {
                if (callback())
                    PostDelayed(tick, millis);
            };
            PostDelayed(tick, millis);
        }

        Item TakeDue(long now)
        {
            Item next = null;
            foreach (var item in items)
                if (item.Due <= now && (next == null || item.Due < next.Due || (item.Due == next.Due && item.Order < next.Order)))
                    next = item;
            if (next != null)
                items.Remove(next);
            return next;
        }

        /// <summary>
        /// Runs the main thread on the calling thread: until nothing has run for idleMillis, and at
        /// most maxMillis. Returns false once the app has crashed.
        /// </summary>
        public bool Pump(int maxMillis, int idleMillis)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                long end = clock.ElapsedMilliseconds + maxMillis;
                long lastWork = clock.ElapsedMilliseconds;
                while (Crash == null)
                {
                    long now = clock.ElapsedMilliseconds;
                    if (now >= end || now - lastWork >= idleMillis)
                        break;
                    Item item;
                    lock (gate)
                    {
                        item = TakeDue(now);
                        if (item == null)
                        {
                            Monitor.Wait(gate, 5);
                            continue;
                        }
                    }
                    Run(item.Action);
                    lastWork = clock.ElapsedMilliseconds;
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
            return Crash == null;
        }

        /// <summary>Runs work on the main thread now, as the device does for input events.</summary>
        public void Run(Action action)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (Crash == null)
                    Crash = e;
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public class Vibrator : Java.Lang.Object
    {
        public List<long> Vibrations { get; } = new List<long>();

        public void Vibrate(long milliseconds)
        {
            // This only records the duration. Nothing vibrates, and the VIBRATE permission that
            // Android requires is not checked.
            Vibrations.Add(milliseconds);
        }
    }

    /// <summary>The device's hardware services, new for each boot of the device.</summary>
    public static class DeviceServices
    {
        public static Hardware.SensorManager Sensors { get; private set; }
        public static Hardware.Camera2.CameraManager Camera { get; private set; }
        public static Vibrator Vibrator { get; private set; }

        public static void Reset()
        {
            Sensors = new Hardware.SensorManager();
            Camera = new Hardware.Camera2.CameraManager();
            Vibrator = new Vibrator();
            Accounts.AccountManager.Device.Clear();
            global::AudioManager.Audio.Manager.Played.Clear();
            global::Plugin.Geolocator.CrossGeolocator.Reset();
        }
    }
}
