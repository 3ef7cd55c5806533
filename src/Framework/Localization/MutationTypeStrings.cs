using System;

/// <summary>
/// Dictionary that contains strings mapped to mutation types
/// </summary>
[Serializable]
public class MutationTypeStrings : UnityDictionary<MutationType, string>
{
    #region Methods

    /// <summary>
    /// Reapplies the mutation type comparer every time the dictionary is deserialized.
    /// </summary>
    protected override void OnDeserialize()
    {
        SetComparer(MutationTypeComparer.Instance);
    }

    #endregion
}
