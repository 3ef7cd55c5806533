/*
 * Progress record for one level id. A new record starts locked, with every other flag false.
 */
using UnityEngine;
[System.Serializable]
public class LevelCompletion
{
    public ulong LevelId;
    public bool Locked = true;
    public bool Finished;
    public bool Played;
    public bool ChallengeComplete;
    
    public LevelCompletion(ulong levelId)
    {
        LevelId = levelId;
    }

}
