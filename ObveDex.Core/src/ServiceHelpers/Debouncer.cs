/*
 * Runs only the most recent action, once a set interval passes with no new Debounce call; each
 * call replaces the pending action and restarts the timer.
 */
using System;
using System.Timers;
using Timer = System.Timers.Timer;

namespace ObveDex.Core.ServiceHelpers;

public class Debouncer
{
    private Timer _timer;
    private Action _action;
    private double _interval;
    private readonly object _lock = new object();
    private DateTime _lastCall;

    public Debouncer(double intervalMilliseconds)
    {
        _interval = intervalMilliseconds;
        _timer = new Timer(intervalMilliseconds);
        _timer.Elapsed += OnElapsed;
    }

    public void Debounce(Action action)
    {
        lock (_lock)
        {
            _action = action;
            _lastCall = DateTime.Now;
            _timer.Stop();
            _timer.Start();
        }
    }

    private void OnElapsed(object sender, ElapsedEventArgs e)
    {
        // Stopping the repeating timer makes it fire once per burst; the action runs on a timer
        // thread, not on the caller's thread.
        Action action;
        lock (_lock)
        {
            if (_action == null || e.SignalTime < _lastCall)
                return;
            _timer.Stop();
            action = _action;
            _action = null;
        }
        action();
    }
}
