/*
 * Answers whether an object is known by a given name, checking its current name first and then a
 * set of former names built once from the serialized array in OnCreate.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenamedObject : BaseComponent {
    [SerializeField]
    private string[] formerNames;

    private HashSet<string> names;

    public string CurrentName {
        get { return gameObject.name; }
    }

    protected override void OnCreate() {
        names = new HashSet<string>(formerNames);
    }

    public bool WasNamed(string nameToCheck) {
        if (base.name == nameToCheck || names.Contains(nameToCheck)) {
            return true;
        }
        return false;
    }
}
