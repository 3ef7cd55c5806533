/*
 * Base for challenge rule menus, bound to a rule, a label and a removal callback.
 */
using System;

public abstract class ChallengeMenu : BaseComponent
{
    public abstract void Bind(ChallengeRule rule, string ruleName, Action<Type> onRemove);
}
