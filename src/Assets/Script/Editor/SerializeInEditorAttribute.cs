using System;
using JetBrains.Annotations;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
[MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
public class SerializeInEditorAttribute : Attribute
{
	public readonly string Name;
	public readonly bool VisibleInEditor;
	public readonly bool InitAfterLoad;
	public readonly bool DevOnly;

	public SerializeInEditorAttribute(string name = null, bool visibleInEditor = true, bool initAfterLoad = false, bool devOnly = false)
	{
		Name = name;
		VisibleInEditor = visibleInEditor;
		InitAfterLoad = initAfterLoad;
		DevOnly = devOnly;
	}
}
