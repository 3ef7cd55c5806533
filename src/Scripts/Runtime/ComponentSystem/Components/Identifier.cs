/*
 * Gives each GameObject carrying this component an integer id and records it in one static
 * dictionary shared by all instances, so GetGameObjectById can find objects by id. Ids arrive
 * through the ObjectId setter, which replaces a clashing id with a fresh random one. OnDestroy and
 * the despawn reset remove entries, and every SceneLoader.OnLoadScene empties the whole map.
 * ResetIdentifier captures the serialized id at Save and restores it on despawn.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0618
[DisallowMultipleComponent]
[SerializeInEditor]
public sealed class Identifier : BaseComponent {
    private static readonly Dictionary<int, GameObject> Ids;

    [ReadOnly]
    [SerializeField]
    private int id;

    [SerializeInEditor]
    public int ObjectId {
        get { return id; }
        private set {
            GameObject go;
            // If the requested id already maps to a different object, a new random id is drawn
            // instead, so no key ever points at two objects; the same object registering its own
            // id again is accepted.
            if (Ids.TryGetValue(value, out go) && go != gameObject) {
                int oldId = value;
                value = GetNewId();
                Debug.LogFormat("Identifier {0} already exists, you cannot have a duplicate id. Giving new Identifier {1} to {2}",
                    oldId, value, name);
            }

            id = value;
            Ids[id] = gameObject;
        }
    }

    static Identifier() {
        Ids = new Dictionary<int, GameObject>();
        SceneLoader.OnLoadScene += Clear;
    }

    protected override bool OverrideExecutionMode(out Execution.Mode mode) {
        mode = Execution.AllMode;
        return true;
    }

    private void OnPaint() {
        ObjectId = GetNewId();
    }

    public static GameObject GetGameObjectById(int registerId) {
        if (!Ids.ContainsKey(registerId)) {
            Debug.LogError("Game object with the id " + registerId + " does not exist.");
            return null;
        }
        return Ids[registerId];
    }

    public static string GetGameObjectId(GameObject go) {
        var idComponent = go.gameObject.GetComponent<Identifier>();
        return idComponent ? idComponent.ObjectId.ToString() : "none";
    }

    private void OnDestroy() {
        RemoveGameObject(ObjectId);
    }

    private int GetNewId() {
        // Unity's integer Random.Range excludes its upper bound, so int.MaxValue is never drawn;
        // the loop retries until the value is not already a key.
        var newId = Random.Range(int.MinValue, int.MaxValue);

        while (IdExists(newId)) {
            newId = Random.Range(int.MinValue, int.MaxValue);
        }
        return newId;
    }

    private bool IdExists(int newId) {
        return Ids.ContainsKey(newId);
    }

    private static void RemoveGameObject(int id) {
        Ids.Remove(id);
    }

    public static void Clear() {
        Ids.Clear();
    }

    private class ResetIdentifier : ResetBaseComponent, IResetComponent<Identifier> {
        private int defaultId;

        public void Save(Identifier component) {
            base.Save(component);
            defaultId = component.id;
        }

        public void Reset(Identifier component) {
            base.Reset(component);
            // Drops the current id from the map and writes the saved id straight to the field,
            // bypassing the setter, so the restored id is not registered here.
            RemoveGameObject(component.ObjectId);
            component.id = defaultId;
        }
    }
    private void OnDespawned() {
        Reset<ResetIdentifier, Identifier>(this);
    }

    public override IResetComponent<BaseComponent> Save() {
        var reset = new ResetIdentifier();
        reset.Save(this);
        return reset;
    }
}
