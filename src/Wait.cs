/*
 * Shared yield instructions that coroutines can return repeatedly instead of allocating new ones;
 * the WaitForSeconds entries use scaled time.
 */
using UnityEngine;

public static class Wait
{
    public static readonly WaitForEndOfFrame ForEndOfFrame = new WaitForEndOfFrame();
	public static readonly WaitForFixedUpdate ForFixedUpdate = new WaitForFixedUpdate();
	public static readonly WaitForSeconds ForOneSecond = new WaitForSeconds(1f);
	public static readonly WaitForSeconds ForTwoSeconds = new WaitForSeconds(2f);
	public static readonly WaitForSeconds ForFiveSeconds = new WaitForSeconds(5f);
}
