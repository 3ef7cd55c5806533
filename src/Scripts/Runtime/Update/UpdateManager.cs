/*
 * Calls OnUpdate once per frame on each registered IUpdateable in registration order, using a C5
 * HashedArrayList that keeps insertion order and refuses duplicate entries.
 */
using C5;
using UnityEngine;

public class UpdateManager : ComponentSingleton<UpdateManager> {

    private HashedArrayList<IUpdateable> updateables = new HashedArrayList<IUpdateable>(128);

    private void Update() {
        for (int i = 0; i < updateables.Count; ++i) {
            updateables[i].OnUpdate();
        }
    }

    public void Register(IUpdateable updateable) {
        updateables.Add(updateable);
    }

    public void Unregister(IUpdateable updateable) {
        updateables.Remove(updateable);
    }
}
