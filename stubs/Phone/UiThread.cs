// Stands in for the phone's UI thread: one thread runs queued work in turn, with a synchronization context so
// that awaits come back to it; until it starts, work runs at once on the caller's thread. It counts the async
// void work in flight, so the phone knows when the app has settled.
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace Phone;

public class UiThread : IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Context context;
    Thread thread;
    int operations;
    int working;

    public UiThread() => context = new Context(this);

    /// <summary>Run after each piece of work on the UI thread.</summary>
    public event Action WorkDone;

    public bool IsRunning => thread != null;

    public bool IsMainThread => thread == null || Thread.CurrentThread == thread;

    public bool IsDispatchRequired => !IsMainThread;

    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        if (thread == null)
            action();
        else
        {
            Interlocked.Increment(ref working);
            queue.Add(action);
        }

        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    /// <summary>Starts the UI thread, which runs the queue until Stop.</summary>
    public void Start()
    {
        using var started = new ManualResetEventSlim();
        new Thread(() => Run(started)) { IsBackground = true, Name = "UI" }.Start();
        started.Wait();
    }

    void Run(ManualResetEventSlim started)
    {
        thread = Thread.CurrentThread;
        SynchronizationContext.SetSynchronizationContext(context);
        started.Set();
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try
            {
                action();
                WorkDone?.Invoke();
            }
            catch (Exception e)
            {
                Console.WriteLine($"[unhandled] {e}");
            }
            finally
            {
                Interlocked.Decrement(ref working);
            }

            if (thread == null)
                return;
        }
    }

    /// <summary>Stops the UI thread once the work queued before is done; work then runs at once on the caller's thread.</summary>
    public void Stop()
    {
        var running = thread;
        if (running == null)
            return;
        Dispatch(() => thread = null);
        running.Join();
    }

    /// <summary>Runs work on the UI thread and waits for it; before the UI thread starts, runs it here, its awaits
    /// going on in the thread pool.</summary>
    public T Invoke<T>(Func<T> work)
    {
        if (IsMainThread)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                return work();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        var done = new TaskCompletionSource<T>();
        Dispatch(() =>
        {
            try { done.SetResult(work()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    /// <summary>Waits until no work is queued and no async void work is in flight for a moment, or until limit; while
    /// the app asks the person something (asking), work in flight that has queued nothing for five seconds waits for the answer.</summary>
    public void WaitUntilSettled(TimeSpan limit, Func<bool> asking = null)
    {
        var clock = Stopwatch.StartNew();
        var quiet = Stopwatch.StartNew();
        var idle = Stopwatch.StartNew();
        while (clock.Elapsed < limit && quiet.ElapsedMilliseconds < 150 && !(idle.ElapsedMilliseconds >= 5000 && asking?.Invoke() == true))
        {
            if (Volatile.Read(ref working) > 0)
                idle.Restart();
            if (Volatile.Read(ref working) > 0 || Volatile.Read(ref operations) > 0)
                quiet.Restart();
            Thread.Sleep(10);
        }
    }

    class Context(UiThread ui) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback callback, object state)
        {
            if (ui.IsRunning)
            {
                ui.Dispatch(() => callback(state));
                return;
            }

            Interlocked.Increment(ref ui.working);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try { callback(state); }
                catch (Exception e) { Console.WriteLine($"[unhandled] {e}"); }
                finally { Interlocked.Decrement(ref ui.working); }
            });
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (ui.IsMainThread)
                callback(state);
            else
                ui.Invoke(() => { callback(state); return true; });
        }

        public override void OperationStarted() => Interlocked.Increment(ref ui.operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref ui.operations);

        public override SynchronizationContext CreateCopy() => this;
    }

    class Timer(UiThread ui) : IDispatcherTimer
    {
        System.Threading.Timer timer;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning => timer != null;

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(_ => ui.Dispatch(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        void OnTick()
        {
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
