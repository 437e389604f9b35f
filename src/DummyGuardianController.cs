/*
 * Provides these named methods with empty bodies, so any call to them on this component does
 * nothing.
 */
using UnityEngine;

public class DummyGuardianController : MonoBehaviour
{
	public void OnHit()
	{
	}

	public void OnEffect( int invokeNum)
	{
	}

	public void OnCamera()
	{
	}

	public void OnBgColor()
	{
	}

	public void OnFollow(int followFrame)
	{
	}

	public void OnFollowEnd(int followEndFrame)
	{
	}

	public void OnStopBossChange()
	{
	}

	public void OnZoomBoss()
	{
	}
}
