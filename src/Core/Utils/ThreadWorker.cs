/*
 * Runs one Execute delegate on a background thread and lets it hand actions back to Unity's main
 * thread through a locked queue. The constructor creates a hidden ThreadUpdater that drains that
 * queue each frame. Once the job sets its done flag, the updater runs OnComplete on the main
 * thread and removes itself. Execute and OnComplete must be set before Start.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public sealed class ThreadWorker
{
    public Action Execute { private get; set; }
    public Action OnComplete { private get; set; }

    private readonly object locker = new object();
    private bool isDone = false;
    private Thread thread = null;

    private readonly Queue<Action> actionQueue = new Queue<Action>();


    public ThreadWorker()
    {
        // The updater object survives scene loads and destroys itself when the job ends.
        new GameObject()
            {
                hideFlags = HideFlags.HideInHierarchy
            }.AddComponent<ThreadUpdater>().Worker = this;
    }

    private bool IsDone
    {
        get
        {
            lock (locker)
            {
                return isDone;
            }
        }
        set
        {
            lock (locker)
            {
                isDone = value;
            }
        }
    }

    public bool Aborted { get; private set; } = false;

    public void Start()
    {
        thread = new Thread(Run);
        thread.Start();
    }

    public static void WaitForSeconds(float time)
    {
        // Seconds become whole milliseconds, truncated: 0.1 gives 100.
        Thread.Sleep((int)(time * 1000));
    }

    /// <summary>
    /// Polls every 0.1 s until the main thread has drained the queue. It must be called from the
    /// worker thread, because on the main thread the queue would never empty.
    /// </summary>
    public void WaitForMainThread()
    {
        while (!IsActionQueueEmpty())
        {
            WaitForSeconds(0.1f);
        }
    }

    public void Abort()
    {
        thread.Interrupt(); // .NET has no Thread.Abort: the job ends its thread by leaving Run, another caller wakes it out of its waits
        Aborted = true;
    }

    public bool FinishExecution()
    {
        if (IsDone)
        {
            OnJobComplete();
            return true;
        }

        return false;
    }

    public void QueueOnMainThread(Action action)
    {
        lock (locker)
        {
            actionQueue.Enqueue(action);
        }
    }

    public void ExecuteMainThreadActions()
    {
        // Each action runs while the lock is held, so a worker that queues more work waits until
        // that action returns.
        while (actionQueue.Count > 0)
        {
            lock (locker)
            {
                actionQueue.Dequeue().Invoke();
            }
        }
    }

    public bool IsActionQueueEmpty()
    {
        lock (locker)
        {
            return actionQueue.Count == 0;
        }
    }

    private void OnJobComplete()
    {
        try
        {
            OnComplete?.Invoke();
        }
        catch (Exception e)
        {
            Debug.LogError($"ThreadWorker : OnComplete - Exception: {e}");
        }
    }

    private void Run()
    {
        try
        {
            if (Execute != null)
            {
                Execute.Invoke();
                // Set only after Execute returns normally. If Execute is null, the job never
                // reports done.
                IsDone = true;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // A failing job is logged and marked aborted, so the updater stops without calling
            // OnComplete.
            Abort();
        }
    }
}
