/*
 * Compares MutationType values by plain equality and hashes them by their integer value, with one
 * lazily created shared instance.
 */
using System.Collections.Generic;

public class MutationTypeComparer : IEqualityComparer<MutationType>
{
    static MutationTypeComparer instance = null;
    public static MutationTypeComparer Instance { get { return MutationTypeComparer.instance ?? (MutationTypeComparer.instance = new MutationTypeComparer()); } }


    public bool Equals(MutationType x, MutationType y)
    {
        return x == y;
    }

    public int GetHashCode(MutationType type)
    {
        // Equal values cast to the same int, so the hash agrees with Equals.
        return (int)type;
    }
}
