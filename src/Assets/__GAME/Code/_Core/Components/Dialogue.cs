/*
 * Speech bubble that follows a patroller at an offset and hides itself once its display timer
 * completes. Show makes it the patroller's current dialogue, hiding any other bubble that held
 * that slot; Hide clears the slot only if it still points here, stops the timer and hands the
 * object to the pool.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Speech bubble shown over a patrolling character for a while.
/// </summary>
public class Dialogue : BaseComponent
{
    [SerializeField]
    private TextMeshProUGUI text;

    private Patroller speaker;
    private Vector2 offset;
    private Voice voice;
    private Timer displayTimer;

    public void SetText(LocalizableString content, float duration)
    {
        text.text = content.Content;
        displayTimer.Start(duration);
    }

    public void Show(Patroller patroller, Vector2 dialogueOffset, Voice dialogueVoice)
    {
        // Only one bubble per patroller: a different current one is hidden first.
        if (patroller.CurrentDialogue != null && patroller.CurrentDialogue != this)
        {
            patroller.CurrentDialogue.Hide();
        }

        speaker = patroller;
        offset = dialogueOffset;
        voice = dialogueVoice;
        speaker.CurrentDialogue = this;
        gameObject.SetActive(true);
        Follow();
    }

    public void Hide()
    {
        // The ownership check keeps an older bubble's Hide from clearing a newer one.
        if (speaker != null && speaker.CurrentDialogue == this)
        {
            speaker.CurrentDialogue = null;
        }

        speaker = null;
        displayTimer.Stop();
        ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
    }

    private void LateUpdate()
    {
        if (speaker == null)
        {
            return;
        }

        // Checked before following, so a bubble whose time is up is not moved again.
        if (displayTimer.IsComplete())
        {
            Hide();
            return;
        }

        Follow();
    }

    private void Follow()
    {
        transform.position = speaker.transform.position + (Vector3)offset;
    }
}
