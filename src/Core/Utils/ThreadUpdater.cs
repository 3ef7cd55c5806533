/*
 * Per-frame driver for one ThreadWorker: it runs the worker's queued main-thread actions and
 * destroys itself once the worker finishes or is aborted.
 */
using UnityEngine;

public class ThreadUpdater : BaseComponent
{
    public ThreadWorker Worker = null;

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Worker != null)
        {
            Worker.ExecuteMainThreadActions();

            // FinishExecution runs first and invokes OnComplete when the job is done. An aborted
            // worker ends without it.
            if (Worker.FinishExecution() || Worker.Aborted)
            {
                Destroy(gameObject);
            }
        }
    }
}
