/*
 * Base for detection components that collect game objects for a Trigger. Subclasses fill the
 * shared static buffers, then FilterColliders copies hits into Detected using the Trigger's tag
 * rules, and FilterObstacles can test those hits against obstacles from an origin point.
 * Activation maps to the component's enabled flag, and the pool reset clears Detected.
 */
using C5;
using UnityEngine;

[DisallowMultipleComponent]
public abstract class TriggerDetection : BaseComponent, IDestroyable, IActivable
{
  // attriutes to check obstcales collision
  public Transform Origin;
  public Vector3 CheckObstaclesOriginOffset = Vector3.zero;
  public bool CheckObstacles;
  public Transform CheckObstaclesOrigin;
  public LayerMask ObtsaclesLayers;
  [BitMask(typeof(Tag))]
  public Tag ObtsaclesTags;

  /// <summary>
  /// These buffers are static, so every detection instance shares them, and each holds 50 entries;
  /// read the results before another query overwrites them.
  /// </summary>
  protected static readonly RaycastHit2D[] Hits = new RaycastHit2D[50];
  protected static readonly Collider2D[] Colliders = new Collider2D[50];
  protected static readonly Collider2D[] ColliderCheck = new Collider2D[1];
  protected static readonly RaycastHit2D[] CastCheck = new RaycastHit2D[1];

  protected readonly HashedArrayList<GameObject> Detected = new HashedArrayList<GameObject>();
  public int DetectedCount { get { return Detected.Count; } }

  public Trigger Trigger { get; set; }

  protected override void OnAwake()
  {
    // An unset Origin falls back to this transform, and an unset obstacle origin falls back to
    // Origin.
    if (Origin == null)
    {
      Origin = transform;
    }
    if (CheckObstaclesOrigin == null)
    {
      CheckObstaclesOrigin = Origin;
    }
  }

  public abstract HashedArrayList<GameObject> FindGameObjects();

  public virtual HashedArrayList<Tile> GetTiles()
  {
    return null;
  }

  public virtual void Destroy()
  {
    DestroyImmediate(this, true);
  }

  public virtual bool IsActive
  {
    get { return enabled; }
  }

  public virtual void SetActive()
  {
    enabled = true;
  }

  /// <summary>
  /// Routes through the virtual methods so that subclass overrides of SetActive and SetInactive
  /// also apply.
  /// </summary>
  public void SetActive(bool state)
  {
    if (state)
    {
      SetActive();
    }
    else
    {
      SetInactive();
    }
  }

  public virtual void SetInactive()
  {
    enabled = false;
  }

  public virtual void ToggleActivation()
  {
    SetActive(!IsActive);
  }

  protected void FilterColliders(int hitNumber)
  {
    // Detected is rebuilt on every call from the first hitNumber entries of Colliders; zero or
    // fewer hits leave it empty.
    Detected.Clear();
    if (hitNumber <= 0)
    {
      return;
    }

    // When both ignore flags are set, no tag rule applies and every hit is added unfiltered.
    if (Trigger.IgnoreWithTags && Trigger.IgnoreWithoutTags)
    {
      for (var j = 0; j < hitNumber; j++)
      {
        Detected.Add(Colliders[j].gameObject);
      }
      return;
    }

    for (var j = 0; j < hitNumber; j++)
    {
      DetectionHelper.FilterTags(Colliders[j].gameObject, Detected, Trigger.IgnoreWithTags, Trigger.WithTags, Trigger.IgnoreWithoutTags, Trigger.WithoutTags, Trigger.WithAllTags, Trigger.WithoutAllTags, Trigger.InvertTagsMatch);
    }
  }

  protected virtual void FilterObstacles(int hitNumber, Collider2D[] colliders, RaycastHit2D[] hits, bool useDirection, Vector3 direction)
  {
    // no obstacle request or empty results
    if (!CheckObstacles || hitNumber <= 0)
    {
      return;
    }

    if (CheckObstaclesOrigin == null)
    {
      CheckObstaclesOrigin = transform;
    }

    // Obstacle tests start at CheckObstaclesOrigin plus CheckObstaclesOriginOffset; for example,
    // (2,0,0) plus (0,1,0) gives (2,1,0).
    if (useDirection)
    {
      DetectionHelper.FilterObstaclesWithDirection(CheckObstaclesOrigin.position + CheckObstaclesOriginOffset, direction, hitNumber, ObtsaclesLayers, ObtsaclesTags, colliders, hits, Detected);
    }
    else
    {
      DetectionHelper.FilterObstaclesFromOrigin(CheckObstaclesOrigin.position + CheckObstaclesOriginOffset, hitNumber, ObtsaclesLayers, ObtsaclesTags, colliders, hits, Detected);
    }
  }

  void OnDespawned()
  {
    Reset<ResetTriggerDetection, TriggerDetection>(this);
  }

  public override IResetComponent<BaseComponent> Save()
  {
    var saved = new ResetTriggerDetection();
    saved.Save(this);
    return saved;
  }

  protected class ResetTriggerDetection : ResetBaseComponent, IResetComponent<TriggerDetection>
  {
    public void Save(TriggerDetection component)
    {
      base.Save(component);
    }

    public void Reset(TriggerDetection component)
    {
      base.Reset(component);
      component.Detected.Clear();
    }
  }
}
