// Stand-in for Java.Util and Java.Util.Concurrent (Mono.Android): the device locale and executors.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Java.Util
{
    /// <summary>A locale; the device's default is Spanish (Mexico).</summary>
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        /// <summary>
        /// This stub starts from a fixed value, where Android reports the device's locale.
        /// </summary>
        public static Locale Default { get; set; } = new Locale("es", "MX");

        public string Language { get; }

        public string Country { get; }

        public override string ToString() => Language + "_" + Country;
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor : Android.Runtime.IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }

    public interface IExecutorService : IExecutor
    {
        void Shutdown();
        bool IsShutdown { get; }
    }

    public static class Executors
    {
        public static IExecutorService NewSingleThreadExecutor() => new SingleThreadExecutor();

        /// <summary>Runs commands one at a time, in order, on its own thread.</summary>
        sealed class SingleThreadExecutor : Java.Lang.Object, IExecutorService
        {
            readonly BlockingCollection<Java.Lang.IRunnable> queue = new BlockingCollection<Java.Lang.IRunnable>();

            public SingleThreadExecutor()
            {
                new Thread(() =>
                {
                    // A command that throws ends this loop with an unhandled exception, while Java
                    // replaces the worker thread and runs later commands.
                    foreach (var command in queue.GetConsumingEnumerable())
                        command.Run();
                }) { IsBackground = true, Name = "pool-executor" }.Start();
            }

            public bool IsShutdown => queue.IsAddingCompleted;

            public void Execute(Java.Lang.IRunnable command)
            {
                if (queue.IsAddingCompleted)
                    throw new Java.Lang.RuntimeException("Executor has been shut down");
                queue.Add(command);
            }

            public void Shutdown() => queue.CompleteAdding();
        }
    }
}
