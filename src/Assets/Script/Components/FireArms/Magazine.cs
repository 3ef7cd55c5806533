using System;

/// <summary>
/// Magazine holder
/// </summary>
[Serializable]
public struct Magazine
{
	/// <summary>
	/// Size 0 makes this mag both empty and full.
	/// </summary>
	public static readonly Magazine EmptyMag = new Magazine(0);

	//----------[ Inspector fields ]----------
	[UnityEngine.SerializeField]
	[UnityEngine.Min(0)]
	private int size;       // The max amount of ammo on a magazine.     

	private int count;      // The current amount of ammo left in the magazine.

	//----------[ Properties ]----------
	public int Size { get { return size; } }       // Gets the magazine size.
	public int Count { get { return count; } }      // Gets the number of ammo left.

	//----------[ Methods ]----------
	public Magazine(int magSize = 0)
	{
		// A new magazine always starts full.
		count = size = magSize;
	}

	public Magazine(Magazine otherMagazine)
	{
		// Only the size is copied, so the result is full whatever the other mag's count.
		count = size = otherMagazine.size;
	}

	public void SetFrom(Magazine otherMagazine)
	{
		count = size = otherMagazine.size;
	}

	public bool IsEmpty { get { return count == 0; } }       // Checks if the mag is empty.
	public bool IsFull { get { return count == size; } }        // True if the magazine is full.

	public void RemoveAmmo()
	{
		// The count never goes below 0.
		count = Math.Max(--count, 0);
	}

	public void AddAmmo()
	{
		// The count never goes above size.
		count = Math.Min(++count, size);
	}

	public override string ToString()
	{
		return "Mag - size = " + size + ", count = " + count;
	}
}
