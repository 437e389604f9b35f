/*
 * Holds one Unity log entry: message, stack trace and type.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
public class LogCallback
{
	public string Condition;
	public string StackTrace;
	public LogType LogType;
}
