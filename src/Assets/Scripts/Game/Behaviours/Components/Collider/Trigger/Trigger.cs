/*
 * Runs the TriggerEffect components on this GameObject against what a TriggerDetection finds:
 * once, repeatedly at a capped rate, or after a delay, as Type chooses at Start. OnAwake binds the
 * detection and the effects to this trigger. When noAllocation is set and the detection implements
 * INoAllocDetection, a second path passes effects only a detecting flag instead of object and tile
 * lists. Effects go through StartEffect, then ApplyEffect or Activate, then StopEffect. In
 * repeating mode they stay started and Update applies them while repeat is set. SetActive and
 * SetInactive switch the component, its detection and its effects, and fire the serialized
 * UnityEvents.
 */
using C5;
using Framework.Events;
using Newtonsoft.Json;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[DisallowMultipleComponent]
[SerializeInEditor(isHeader: false, addSpace: true)]
public class Trigger : BaseComponent, IActivable, IDeserializable {
	private bool isActivated = true;

	/* Propriedades relacionadas a qualidade de processamento e uso de memória do Trigger */
	[SerializeField, Range(0.0001f, 60), FormerlySerializedAs("Frequency")]
	private float frequency = 60;

	[SerializeField, ReadOnly(true)]
	private TriggerType Type;

	/// <summary>
	/// Delay in seconds used by the delayed start types; StartManualTrigger(float) and
	/// StartManualRepeatTrigger(float) overwrite it before waiting.
	/// </summary>
	[MinAttribute(0.0f)]
	public float Timer = 0.0f;

	public bool IgnoreLayers = false;
	public LayerMask Layers;

	[FormerlySerializedAs("IgnoreTags")]
	public bool IgnoreWithTags = true;

	public bool InvertTagsMatch = false;
	public bool WithAllTags = false;
	public bool WithoutAllTags = false;

	[BitMask(typeof(Tag)), FormerlySerializedAs("Tags")]
	public Tag WithTags;

	[BitMask(typeof(Tag))]
	public Tag WithoutTags;

	public bool IgnoreWithoutTags = true;

	/// <summary>
	/// Source of detected objects and tiles; OnCreate binds it to this trigger, so it has to be
	/// assigned before the component is created.
	/// </summary>
	public TriggerDetection Detection;
	private INoAllocDetection noAllocDetection;
	[SerializeField]
	private bool noAllocation = false;

	[SerializeField]
	private bool detectGameObjects = true;

	[SerializeField]
	private bool detectTiles = false;

	[SerializeField, ReadOnly(false)]
	private TriggerEffect[] effects;

	/// <summary>
	/// Lazily collects the TriggerEffect components on this GameObject when no array is serialized
	/// and binds each one to this trigger; it falls back to an empty array so callers can loop
	/// without a null check.
	/// </summary>
	public TriggerEffect[] Effects {
		get {
			if (effects == null) {
				var localEffects = this.gameObject.GetComponents<TriggerEffect>();
				if (localEffects != null && localEffects.Length > 0) {
					effects = localEffects;
					for (int i = 0; i < effects.Length; i++) {
						effects[i].Trigger = this;
					}
				}
				else {
					effects = new TriggerEffect[0];
				}
			}

			return effects;
		}
		private set {
			effects = value;
		}
	}

	private INoAllocEffect[] noAllocEffects;

	/* Propriedades pertinentes a edição de campos no editor da unity */
	[SerializeInEditor(label: "Is Active", isHeader: false, addSpace: true)]
	public bool IsActivated {
		get {
			return isActivated;
		}

		// Only a real change forwards to SetActive(bool), so assigning the current value fires no
		// events.
		set {
			if (value != isActivated) {
				isActivated = value;
				SetActive(isActivated);
			}
		}
	}

	public float Frequency {
		get {
			return frequency;
		}
		// Keeps timing in step with the rate: a frequency of 4 gives a timing of 0.25 s, and a
		// zero rate gives an infinite timing that CanRepeat never passes.
		set {
			frequency = value;
			timing = 1f / frequency;
		}
	}

	[System.Serializable]
	private class Events {
		public UnityEngine.Events.UnityEvent OnActivate;
		public UnityEngine.Events.UnityEvent OnDeactivate;
	}
	[SerializeField]
	private Events events;

	public bool IsActive {
		get {
			return this.enabled;
		}
	}

	public UnityEngine.Events.UnityEvent OnActivate {
		get {
			return events.OnActivate;
		}
	}

	public UnityEngine.Events.UnityEvent OnDeactivate {
		get {
			return events.OnDeactivate;
		}
	}

	/// <summary>
	/// repeat gates the Update pass; timing is the number of seconds between passes, and lastRepeat
	/// is the Time.time of the last pass that ran.
	/// </summary>
	private bool repeat;
	private float timing;
	private float lastRepeat;

	public void OnDeserialized() { }

	/// <summary>
	/// Fires the event that matches the restored activation state without calling SetActive, so
	/// detection and effects are left as they are.
	/// </summary>
	public void OnGameObjectDeserialized() {
		if (IsActivated) {
			events.OnActivate.Invoke();
		}
		else {
			events.OnDeactivate.Invoke();
		}
	}

	protected override void OnCreate() {
		Detection.Trigger = this;

		if (this.InvertTagsMatch) {
			Debug.Log("InvertTagsMatch is deprecated, use 'Without Tags' instead");
		}
	}

	protected override void OnAwake() {
		// Computed here as well as in the Frequency setter because the serialized field is written
		// without going through the property.
		timing = 1f / frequency;

		if (noAllocation) {
			// A Detection that lacks INoAllocDetection leaves this null, and IsNoAllocationMode
			// then falls back to the list-based path.
			noAllocDetection = Detection as INoAllocDetection;
			// Cast throws InvalidCastException, at ToArray, if any effect lacks INoAllocEffect.
			// The array keeps the order of Effects, which Update relies on when it checks
			// effects[i].Started for noAllocEffects[i].
			noAllocEffects = Effects.Cast<INoAllocEffect>().ToArray();
		}

		// Binds every effect, including ones that came from the serialized array and so never went
		// through the binding in the Effects getter.
		for (int i = 0; i < Effects.Length; i++) {
			Effects[i].Trigger = this;
		}
	}

	// Called first time after awake
	private void Start() {
		this.OnSpawned();
	}

	/* Funções referentes a ativação do Trigger bem como seu comportamento de atuar em tempo de execução */
	private void OnSpawned() {
		// ManualActivation starts nothing here and waits for a StartManual call.
		switch (Type) {
			case TriggerType.DelayedActivation:
				this.StartCoroutine(this.StartDelayedTrigger());
				break;

			case TriggerType.Repeat:
				this.StartRepeatTrigger();
				break;

			case TriggerType.DelayedRepeat:
				this.StartCoroutine(this.StartDelayedRepeatTrigger());
				break;

			case TriggerType.ManualActivation:
				break;
		}
	}

	public void StartManualTrigger(float delay) {
		this.Timer = delay;
		// The GameObject is activated first because Unity only runs coroutines on an active
		// object.
		this.gameObject.SetActive(true);
		this.StartCoroutine(this.StartDelayedTrigger());
	}

	public void StartManualRepeatTrigger(float delay) {
		this.Timer = delay;
		this.gameObject.SetActive(true);
		this.StartCoroutine(this.StartDelayedRepeatTrigger());
	}

	private IEnumerator StartDelayedTrigger() {
		yield return new WaitForSeconds(this.Timer);
		this.StartManualTrigger();
	}

	private IEnumerator StartDelayedRepeatTrigger() {
		yield return new WaitForSeconds(this.Timer);
		this.StartRepeatTrigger();
	}

	/// <summary>
	/// Starts every effect once and leaves them started; Update then applies them on each pass that
	/// CanRepeat allows, until StopRepeatTrigger.
	/// </summary>
	private void StartRepeatTrigger() {
		lastRepeat = timing;

		for (int i = 0; i < effects.Length; i++) {
			effects[i].StartEffect();
		}
		repeat = true;
	}

	public void Update() {
		if (this.CanRepeat()) {
			if (IsNoAllocationMode) {
				// Detection is queried once per pass, and the same flag goes to every started
				// effect.
				bool isDetecting = noAllocDetection.IsDetecting();
				int count = noAllocEffects.Length;

				for (int i = 0; i < count; i++) {
					if (effects[i].Started) {
						noAllocEffects[i].Activate(isDetecting);
					}
				}
			}
			else {
				// Every started effect shares one detection result per pass; a detection kind that
				// is switched off passes null.
				var detectedObjects = this.DetectGameObjects ? Detection.FindGameObjects() : null;
				var detectedTiles = DetectTiles ? this.Detection.GetTiles() : null;

				for (int i = 0; i < effects.Length; i++) {
					var effect = effects[i];
					if (effect.Started) {
						effect.DetectedGameObjects = detectedObjects;
						effect.ApplyEffect(detectedObjects, detectedTiles);
					}
				}
			}
		}
	}

	private bool IsNoAllocationMode {
		get {
			return noAllocation && noAllocEffects != null && noAllocDetection != null;
		}
	}

	public bool DetectGameObjects {
		get {
			return detectGameObjects;
		}

		set {
			detectGameObjects = value;
		}
	}

	public bool DetectTiles {
		get {
			return detectTiles;
		}

		set {
			detectTiles = value;
		}
	}

	/// <summary>
	/// Example at frequency 4: timing is 0.25, so a pass at Time.time 10.0 sets lastRepeat to 10.0,
	/// and the next pass runs at 10.25 or later however many frames come between.
	/// </summary>
	private bool CanRepeat() {
		if (!repeat) {
			return false;
		}
		if (frequency >= 60) {
			return true;
		}
		else {
			float time = Time.time;

			if (lastRepeat + timing <= time) {
				lastRepeat = time;

				return true;
			}
			else {
				return false;
			}
		}
	}

	public void ResetEffects() {
		for (int i = 0; i < Effects.Length; i++) {
			Effects[i].ResetEffect();
		}
	}

	public void StartManualRepeatTrigger() {
		this.StartRepeatTrigger();
	}

	/// <summary>
	/// Clearing repeat stops later Update passes; the effects are then stopped through whichever
	/// path they were started on.
	/// </summary>
	public void StopRepeatTrigger() {
		repeat = false;

		if (IsNoAllocationMode) {
			StopNoAllocEffect();
		}
		else {
			StopEffect();
		}
	}

	/// <summary>
	/// One-shot run: start, apply to a single fresh detection, and stop, all within this call.
	/// </summary>
	public void StartManualTrigger() {
		if (IsNoAllocationMode) {
			StartNoAllocEffect();
			ApplyNoAllocEffect(noAllocDetection.IsDetecting());
			StopNoAllocEffect();
		}
		else {
			StartEffect();
			ApplyEffect(DetectGameObjects ? Detection.FindGameObjects() : null, DetectTiles ? Detection.GetTiles() : null);
			StopEffect();
		}
	}

	private void StartEffect() {
		for (int i = 0; i < effects.Length; i++) {
			effects[i].StartEffect();
		}
	}

	private void StartNoAllocEffect() {
		for (int i = 0; i < noAllocEffects.Length; i++) {
			noAllocEffects[i].StartEffect();
		}
	}

	private void ApplyEffect(HashedArrayList<GameObject> objects, HashedArrayList<Tile> tiles) {
		for (int i = 0; i < effects.Length; i++) {
			effects[i].ApplyEffect(objects, tiles);
		}
	}

	private void ApplyNoAllocEffect(bool isDetecting) {
		for (int i = 0; i < noAllocEffects.Length; i++) {
			noAllocEffects[i].Activate(isDetecting);
		}
	}

	private void StopEffect() {
		for (int i = 0; i < effects.Length; i++) {
			effects[i].StopEffect();
		}
	}

	private void StopNoAllocEffect() {
		for (int i = 0; i < noAllocEffects.Length; i++) {
			noAllocEffects[i].StopEffect();
		}
	}

	/// <summary>
	/// When CanExecute is false the state is left alone, but OnActivate is still invoked.
	/// </summary>
	[SignalReceiver]
	public void SetActive() {
		if (this.CanExecute) {
			this.enabled = true;
			this.isActivated = true;

			this.Detection.SetActive();

			for (int i = 0; i < Effects.Length; i++) {
				Effects[i].SetActive();
			}
		}
		events.OnActivate.Invoke();
	}

	public void SetActive(bool state) {
		if (state) {
			this.SetActive();
		}
		else {
			this.SetInactive();
		}
	}

	[SignalReceiver]
	public void SetInactive() {
		if (this.CanExecute) {
			this.enabled = false;
			this.isActivated = false;

			this.Detection.SetInactive();

			for (int i = 0; i < Effects.Length; i++) {
				Effects[i].SetInactive();
			}
		}
		events.OnDeactivate.Invoke();
	}

	/// <summary>
	/// Toggles on IsActive, which is the component's enabled flag, rather than on the isActivated
	/// field.
	/// </summary>
	[SignalReceiver]
	public void ToggleActivation() {
		this.SetActive(!this.IsActive);
	}

	/* Funções referentes ao despawn da instância pelo pooling system, restaurando o estado salvo do componente. */
	private void OnDespawned() {
		// Despawning restores the saved state through ResetTrigger, whose Reset also stops every
		// coroutine so a pending delayed start cannot fire on the pooled instance.
		this.Reset<ResetTrigger, Trigger>(this);
	}

	public override IResetComponent<BaseComponent> Save() {
		var reset = new ResetTrigger();
		reset.Save(this);

		return reset;
	}

	private class ResetTrigger : ResetBaseComponent, IResetComponent<Trigger> {
		public void Save(Trigger component) {
			base.Save(component);
		}

		public void Reset(Trigger component) {
			base.Reset(component);

			component.StopAllCoroutines();
		}
	}
}

/// <summary>
/// Detection that finds nothing and returns a new empty list on each call.
/// </summary>
public class EmptyDetection : TriggerDetection {
	public override HashedArrayList<GameObject> FindGameObjects() { return new HashedArrayList<GameObject>(); }
}

public class EmptyEffect : TriggerEffect {}
