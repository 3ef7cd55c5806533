/*
 * Floating text spawned from one lazily loaded prefab at a target's position plus an offset.
 * Mutation text shows a signed number and stays until HideMutationText is called with the same
 * target; unlock text appears after a delay, then rises and fades over riseDuration before
 * destroying itself.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class IngameText : BaseComponent
{
    private const string PrefabPath = "Prefabs/IngameText";

    [SerializeField]
    private TMP_Text label;
    [SerializeField]
    private float riseDistance = 0.5f;
    [SerializeField]
    private float riseDuration = 1f;

    private static IngameText prefab;
    private Transform target;

    private static IngameText Create(Transform target, Vector2 offset)
    {
        if (prefab == null)
        {
            // Loaded once into a static field and reused by every later Create.
            prefab = Resources.Load<IngameText>(PrefabPath);
        }

        IngameText ingameText = Instantiate(prefab);
        ingameText.target = target;
        ingameText.transform.position = target.position + (Vector3)offset;
        return ingameText;
    }

    public static IngameText ShowMutationText(int dna, Transform target)
    {
        IngameText ingameText = Create(target, Vector2.zero);
        // Example: 5 shows "+5", -3 shows "-3", and 0 shows "0" with no sign.
        ingameText.label.text = dna > 0 ? "+" + dna : dna.ToString();
        return ingameText;
    }

    public void HideMutationText(Transform from)
    {
        if (from == target)
        {
            Destroy(gameObject);
        }
    }

    public static IngameText ShowUnlockText(string text, float delay, Transform target, Vector2 offset, int quantity = 0)
    {
        IngameText ingameText = Create(target, offset);
        // text is a format string whose {0} is replaced by quantity.
        ingameText.label.text = string.Format(text, quantity);
        // Hidden until Rise's delay has passed.
        ingameText.label.enabled = false;
        ingameText.StartCoroutine(ingameText.Rise(delay));
        return ingameText;
    }

    private IEnumerator Rise(float delay)
    {
        yield return new WaitForSeconds(delay);
        label.enabled = true;

        Vector3 start = transform.position;
        float time = 0f;
        while (time < riseDuration)
        {
            time += Time.deltaTime;
            float progress = Mathf.Clamp01(time / riseDuration);
            // Example: with the defaults 0.5 and 1 second, halfway through the text sits 0.25
            // above its start at alpha 0.5.
            transform.position = start + Vector3.up * (riseDistance * progress);
            Color color = label.color;
            color.a = 1f - progress;
            label.color = color;
            yield return null;
        }
        Destroy(gameObject);
    }
}
