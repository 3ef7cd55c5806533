using System;

/// <summary>
/// Defines a base class for all challenge rules. A rule defines something to complete the level.
/// </summary>
public abstract class ChallengeRule
{
    /// <summary>
    /// Defines the result of this rule.
    /// </summary>
    public enum Result
    {
        /// <summary>
        /// Not a result. Still in progress.
        /// </summary>
        None,

        /// <summary>
        /// Failed to complete and is gameover.
        /// </summary>
        Failed,

        /// <summary>
        /// Succeeded in completing the rule.
        /// </summary>
        Succeeded
    }


    #region Abstract Methods

    /// <summary>
    /// Checks if the rule was completed.
    /// </summary>
    /// <returns>True if the rule was completed.</returns>
    public abstract bool IsCompleted();

    /// <summary>
    /// Checks if the given rule was failed. Used in challenges.
    /// </summary>
    public abstract bool IsFailed();

    #endregion Abstract Methods


    #region API

    /// <summary>
    /// Initializes the rule.
    /// </summary>
    public virtual void Initialize()
    { 
    
    }

    /// <summary>
    /// Destroys the rule.
    /// </summary>
    public virtual void Destroy()
    {
        
    }

    #endregion API


    #region Object Method Overrides

    /// <summary>
    /// Determines if the given object is a rule of the same type.
    /// </summary>
    /// <param name="obj">The rule instance.</param>
    /// <returns>True if both rule are the same.</returns>
    public override bool Equals(object obj)
    {

		// Two rules are equal when they have the same class, whatever their settings.
		return obj != null && obj.GetType() == GetType();
    }

    /// <summary>
    /// Returns the hashcode of the given rule.
    /// </summary>
    /// <returns>Hashcode.</returns>
    public override int GetHashCode()
    {
        // The hash depends only on the type, so it stays consistent with Equals.
        return GetType().AssemblyQualifiedName.GetHashCode();
    }

    #endregion Object Method Overrides
}
