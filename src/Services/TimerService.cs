/*
 * Runs a process-wide 20-minute countdown. Start runs a background loop that waits one second,
 * subtracts it, and posts TimeUpdated to the UI thread. Once no time is left, it posts
 * TimerExpired. The remaining time persists between starts, so only Reset restores the full 20
 * minutes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Threading;

namespace dmeo040225.Services;

public class TimerService
{
    private static TimerService _instance;
    public static TimerService Instance => _instance ??= new TimerService();

    public event Action<TimeSpan> TimeUpdated;
    public event Action TimerExpired;

    private TimeSpan _timeRemaining = TimeSpan.FromMinutes(20);
    private CancellationTokenSource _cts = new();

    private TimerService() { }

    public void Start()
    {
        // Cancelling the previous source ends any earlier loop at its pending delay, so two loops
        // don't decrement the same time.
        _cts.Cancel();
        _cts = new CancellationTokenSource();
        
        Task.Run(async () =>
        {
            // Starting from 20 minutes, 1200 one-second ticks reach zero.
            while (_timeRemaining > TimeSpan.Zero)
            {
                await Task.Delay(TimeSpan.FromSeconds(1), _cts.Token);
                _timeRemaining -= TimeSpan.FromSeconds(1);
                
                // Posting to the UI thread lets handlers update controls directly.
                Dispatcher.UIThread.Post(() => 
                {
                    TimeUpdated?.Invoke(_timeRemaining);
                });
            }
            
            Dispatcher.UIThread.Post(() => 
            {
                TimerExpired?.Invoke();
            });
        }, _cts.Token);
    }

    /// <summary>
    /// This changes only the remaining time; it neither cancels nor restarts the loop.
    /// </summary>
    public void Reset() => _timeRemaining = TimeSpan.FromMinutes(20);
    public void Stop() => _cts.Cancel();
}
