/*
 * Maps ulong chapter ids to sprites, installing UlongComparer each time the dictionary is
 * deserialized.
 */
using System;
using UnityEngine;

[Serializable]
public class ChapterSpriteDictionary : UnityDictionary<ulong, Sprite>
{
	protected override void OnDeserialize()
	{
		SetComparer(UlongComparer.Instance);
	}
}
