/*
 * Tracks at most one pending sender-to-receiver link. StartLink stores the sender's callback.
 * FinishLink passes the chosen receiver, or null, to that callback and then resets. CancelLink
 * only clears the flag.
 */
using System;

public static class SignalLinkerProxy
{
    public static bool IsLinking;

    private static Action<SignalLink> callback;

    public static void StartLink(Action<SignalLink> onFinish)
    {
        // A second StartLink while a link is pending is ignored, so the first sender keeps the
        // callback.
        if (IsLinking)
        {
            return;
        }

        callback = onFinish;
        IsLinking = true;
    }

    public static void CancelLink()
    {
        IsLinking = false;
    }

    public static void FinishLink(SignalLink response = null)
    {
        if (!IsLinking)
        {
            return;
        }

        if (callback != null)
        {
            callback.Invoke(response);
        }

        callback = null;
        IsLinking = false;
    }
}

public class SignalLink
{
    public UnityEngine.GameObject Target;
    public ReceiverLink ReceiverLink;
    public string Component;
    public string Method;
}
