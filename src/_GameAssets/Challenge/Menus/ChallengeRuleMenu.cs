/*
 * Generic rule editor base. Bind stores the rule cast to TRule, the label text and the removal
 * callback, then calls the subclass's Initialize, which reads Rule. The delete button reports the
 * rule's runtime type to that callback and destroys this menu's object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class ChallengeRuleMenu<TRule> : ChallengeMenu where TRule : ChallengeRule
{
    [SerializeField]
    private Button deleteButton;

    [SerializeField]
    private Text ruleName;

    protected TRule Rule;
    private Action<Type> onRemove;

    protected abstract void Initialize();

    protected override void OnCreate()
    {
        deleteButton.onClick.AddListener(Remove);
    }

    public override void Bind(ChallengeRule rule, string ruleName, Action<Type> onRemove)
    {
        Rule = rule as TRule;
        this.ruleName.text = ruleName;
        this.onRemove = onRemove;

        Initialize();
    }

    private void Remove()
    {
        if (onRemove != null)
        {
            onRemove.Invoke(Rule.GetType());
        }

        Destroy(gameObject);
    }
}
