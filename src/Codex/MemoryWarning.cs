using System;
using UnityEngine;

namespace Codex
{
/// <summary>
/// Memory warning.
/// </summary>
/// <remarks>
/// Google Promotion で使用するため
/// </remarks>
public class MemoryWarning : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances and never reset, so it counts warnings for the whole run.
	/// </summary>
	private static int warningCount = 0;
	/// <summary>
	/// The did receive memory warning.
	/// iOS Only.
	/// </summary>
	/// <param name="message">Message.</param>
	public void DidReceiveMemoryWarning(string message)
	{
	    // Receives the iOS memory warning by method name, so renaming it stops delivery.
	    ++warningCount;
        Codex.CodexUtil.WLogOnDebugClient("DidReceiveMemoryWarning".Color(Color.red));
        Codex.SingletonBase<Codex.DebugInfo>.Instance.SetWarningCount(warningCount);
	}

    /// <summary>
    /// Exists the memory warning.
    /// </summary>
    /// <returns><c>true</c>, if memory warning was existsed, <c>false</c> otherwise.</returns>
    public static bool ExistsMemoryWarning(){

        return (warningCount > 0) ? true : false;
}
}
}
