/*
 * Asset holding a serialized dictionary from string keys to challenge menu prefabs.
 */
using UnityEngine;

public class ChallengeRulesAsset : ScriptableObject
{
    public ChallengeRulesPrefabs Prefabs;
}

[System.Serializable]
public class ChallengeRulesPrefabs : UnityDictionary<string, ChallengeMenu>
{
    protected override void OnDeserialize()
    {
    }
}
