/*
 * Attribute that marks classes, fields or properties for editor serialization; the constructor
 * folds its arguments into a display name and three read-only flags.
 */
using System;
using JetBrains.Annotations;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
[MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
public class SerializeInEditorAttribute : Attribute
{
	public string Name;
	public readonly bool VisibleInEditor;
	public readonly bool InitAfterLoad;
	public readonly bool DevOnly;
	public bool InHierarchy;
	public bool Recurcive;

	public SerializeInEditorAttribute(string name = null, bool visibleInEditor = true, bool initAfterLoad = false, bool devOnly = false,
		string header = null, string label = null, bool isHeader = false, bool addSpace = false, bool inPlaymode = true, bool allowEditOnPlaymode = false,
		bool showGetter = true, bool scriptable = false, bool fields = false, bool createDefaultComponents = false)
	{
		// Name falls back to label, then header: with name null and label "Speed", Name becomes
		// "Speed".
		Name = name ?? label ?? header;
		VisibleInEditor = visibleInEditor;
		// Requesting fields also forces initialization after load.
		InitAfterLoad = initAfterLoad || fields;
		DevOnly = devOnly;
	}
}
