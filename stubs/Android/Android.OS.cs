// Stand-in for Android.OS (Mono.Android): the main thread (Looper, Handler and a SynchronizationContext so
// `await` continues on it), Bundle, and fixed device facts (Build, vibrator, cancellation signal).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    #region Looper

    /// <summary>
    /// A thread with a message queue. <see cref="MainLooper"/> is the app's main (UI) thread: it is started on
    /// first use, runs posted actions in order (delayed ones when due) and is the SynchronizationContext of
    /// that thread, so `await` on the main thread continues there.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        sealed class Message
        {
            public long When;
            public long Sequence;
            public Action Action;
            public object Token;
        }

        static readonly Lazy<Looper> mainLooper = new Lazy<Looper>(() => new Looper("main"), LazyThreadSafetyMode.ExecutionAndPublication);

        [ThreadStatic]
        static Looper current;

        readonly object gate = new object();
        readonly List<Message> queue = new List<Message>();
        readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        readonly List<Exception> uncaughtExceptions = new List<Exception>();
        long sequence;
        bool running;

        Looper(string name)
        {
            // Android runs the main looper on the process's first thread from launch. Here the
            // main thread is a new background thread, started the first time MainLooper is read,
            // so it does not keep the process alive.
            Thread = new Thread(Loop) { Name = name, IsBackground = true };
            Thread.Start();
        }

        /// <summary>The app's main (UI) thread.</summary>
        public static Looper MainLooper => mainLooper.Value;

        /// <summary>The looper of the calling thread, or null.</summary>
        public static Looper MyLooper() => current;

        public Thread Thread { get; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        /// <summary>Exceptions that escaped an action on this thread (on a phone: the app crashes).</summary>
        public IReadOnlyList<Exception> UncaughtExceptions
        {
            get { lock (gate) return uncaughtExceptions.ToList(); }
        }

        /// <summary>Raised on this thread for each exception that escapes an action.</summary>
        public event EventHandler<Exception> UncaughtException;

        /// <summary>Milliseconds since the looper started (SystemClock.UptimeMillis).</summary>
        public long UptimeMillis => clock.ElapsedMilliseconds;

        internal void Enqueue(Action action, long delayMillis, object token, bool atFront = false)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            lock (gate)
            {
                // Every front-of-queue message gets long.MinValue, and the search below puts a new
                // message after others with an equal time. So two PostAtFrontOfQueue calls run in
                // the order posted, while Android puts each at the head, so the later one runs
                // first there.
                var message = new Message { When = atFront ? long.MinValue : UptimeMillis + Math.Max(0, delayMillis), Sequence = sequence++, Action = action, Token = token };
                int index = queue.FindIndex(m => m.When > message.When);
                queue.Insert(index < 0 ? queue.Count : index, message);
                Monitor.PulseAll(gate);
            }
        }

        internal void Remove(Action action, object token)
        {
            lock (gate)
                queue.RemoveAll(m => (action == null || m.Action == action) && (token == null || m.Token == token));
        }

        /// <summary>Runs the action on this thread and waits for it; an exception is rethrown to the caller.</summary>
        public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

        /// <summary>Runs the function on this thread and waits for its result; an exception is rethrown to the caller.</summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrentThread)
                return function();
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try { result = function(); }
                    catch (Exception exception) { error = exception; }
                    finally { done.Set(); }
                }, 0, null);
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        /// <summary>
        /// Waits until nothing is due in the queue and no action is running (delayed actions not yet due do not
        /// count). Returns false on timeout.
        /// </summary>
        public bool WaitForIdle(TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            lock (gate)
            {
                while (running || (queue.Count > 0 && queue[0].When <= UptimeMillis))
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(gate, left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20));
                }
                return true;
            }
        }

        void Loop()
        {
            current = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Message message;
                lock (gate)
                {
                    running = false;
                    Monitor.PulseAll(gate);
                    while (true)
                    {
                        if (queue.Count > 0)
                        {
                            long wait = queue[0].When - UptimeMillis;
                            if (wait <= 0)
                                break;
                            Monitor.Wait(gate, (int)Math.Min(wait, int.MaxValue));
                        }
                        else
                            Monitor.Wait(gate);
                    }
                    message = queue[0];
                    queue.RemoveAt(0);
                    running = true;
                }
                try
                {
                    message.Action();
                }
                catch (Exception exception)
                {
                    // The loop records the exception and goes on with the next message, whereas on
                    // Android the process ends.
                    lock (gate)
                        uncaughtExceptions.Add(exception);
                    var handler = UncaughtException;
                    if (handler != null)
                        handler(this, exception);
                    else
                        Console.Error.WriteLine($"FATAL EXCEPTION: {Thread.Name}{Environment.NewLine}{exception}");
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => looper.Enqueue(() => d(state), 0, null);

            public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    #endregion

    #region Handler

    /// <summary>Posts actions to a looper's queue (the main thread unless another looper is given).</summary>
    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// Android throws when the calling thread has no looper; this stub falls back to the main
        /// looper instead.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            Looper.Enqueue(action, 0, this);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Enqueue(action, delayMillis, this);
            return true;
        }

        public bool PostAtFrontOfQueue(Action action)
        {
            Looper.Enqueue(action, 0, this, atFront: true);
            return true;
        }

        public void RemoveCallbacks(Action action) => Looper.Remove(action, this);

        /// <summary>
        /// The token is ignored, so every callback this handler posted is removed. Android, given a
        /// non-null token, removes only the messages carrying that token.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Looper.Remove(null, this);
    }

    #endregion

    #region Bundle

    /// <summary>A string-keyed map of values (extras, saved state).</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle bundle)
        {
            if (bundle != null)
                foreach (var pair in bundle.values)
                    values[pair.Key] = pair.Value;
        }

        public bool IsEmpty => values.Count == 0;

        public int Size() => values.Count;

        public ICollection<string> KeySet() => values.Keys.ToList();

        public bool ContainsKey(string key) => key != null && values.ContainsKey(key);

        public void Remove(string key) => values.Remove(key);

        public void Clear() => values.Clear();

        /// <summary>The raw value under a key (string, bool, int, string[], Bundle...), or null.</summary>
        public object GetValue(string key) => key != null && values.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// Values of other types, such as string arrays, give null here, while Android returns the
        /// stored object.
        /// </summary>
        public Java.Lang.Object Get(string key)
        {
            var value = GetValue(key);
            return value switch
            {
                null => null,
                Java.Lang.Object javaObject => javaObject,
                string text => new Java.Lang.String(text),
                int number => new Java.Lang.Integer(number),
                long number => new Java.Lang.Long(number),
                float number => new Java.Lang.Float(number),
                double number => new Java.Lang.Double(number),
                bool flag => new Java.Lang.Boolean(flag),
                _ => null,
            };
        }

        internal void Put(string key, object value) => values[key] = value;

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle.values)
                values[pair.Key] = pair.Value;
        }

        public void PutString(string key, string value) => Put(key, value);
        public void PutStringArray(string key, string[] value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutLong(string key, long value) => Put(key, value);
        public void PutFloat(string key, float value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutBundle(string key, Bundle value) => Put(key, value);

        public string GetString(string key) => GetValue(key) as string;
        public string GetString(string key, string defaultValue) => GetValue(key) as string ?? defaultValue;
        public string[] GetStringArray(string key) => GetValue(key) as string[];
        public bool GetBoolean(string key, bool defaultValue = false) => GetValue(key) is bool value ? value : defaultValue;
        public int GetInt(string key, int defaultValue = 0) => GetValue(key) is int value ? value : defaultValue;
        public long GetLong(string key, long defaultValue = 0) => GetValue(key) is long value ? value : defaultValue;
        public float GetFloat(string key, float defaultValue = 0) => GetValue(key) is float value ? value : defaultValue;
        public double GetDouble(string key, double defaultValue = 0) => GetValue(key) is double value ? value : defaultValue;
        public Bundle GetBundle(string key) => GetValue(key) as Bundle;

        public override string ToString() => "Bundle[{" + string.Join(", ", values.Select(pair => pair.Key + "=" + (pair.Value is string[] array ? "[" + string.Join(", ", array) + "]" : pair.Value))) + "}]";
    }

    #endregion

    #region Device facts

    /// <summary>The device's build: a fixed phone.</summary>
    public static class Build
    {
        public static readonly string Manufacturer = "Google";
        public static readonly string Model = "Pixel 6";
        public static readonly string Brand = "google";
        public static readonly string Device = "oriole";
        public static readonly string Tags = "release-keys";

        public static class VERSION
        {
            public static readonly string Release = "13";
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
    }

    /// <summary>Binder token (e.g. a view's window token).</summary>
    public interface IBinder : Android.Runtime.IJavaObject
    {
    }

    /// <summary>Signals a cancellation to an operation that listens for it.</summary>
    public class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }

        public event EventHandler CancelEvent;

        public void Cancel()
        {
            if (IsCanceled)
                return;
            IsCanceled = true;
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The vibrator: keeps each vibration asked for.</summary>
    public class Vibrator : Java.Lang.Object
    {
        readonly List<long> vibrations = new List<long>();

        internal Vibrator()
        {
        }

        /// <summary>Durations in milliseconds of the vibrations made, oldest first.</summary>
        public IReadOnlyList<long> Vibrations
        {
            get { lock (vibrations) return vibrations.ToList(); }
        }

        public bool HasVibrator => true;

        public void Vibrate(long milliseconds)
        {
            lock (vibrations)
                vibrations.Add(milliseconds);
        }

        /// <summary>
        /// Only the duration is recorded; the effect's amplitude is ignored.
        /// </summary>
        public void Vibrate(VibrationEffect effect) => Vibrate(effect.Milliseconds);

        /// <summary>
        /// The body is empty: Android stops the current vibration, but here nothing is running and
        /// the recorded vibrations are kept.
        /// </summary>
        public void Cancel()
        {
        }
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;

        VibrationEffect(long milliseconds, int amplitude)
        {
            Milliseconds = milliseconds;
            Amplitude = amplitude;
        }

        public long Milliseconds { get; }

        public int Amplitude { get; }

        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect(milliseconds, amplitude);
    }

    #endregion
}

namespace Android.OS.Strictmode
{
    /// <summary>A strict-mode policy violation.</summary>
    public abstract class Violation : Java.Lang.Exception
    {
    }
}
