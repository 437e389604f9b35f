// Stand-in for UnityEngine.Events: UnityEvent listener lists invoked in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		/// <summary>
		/// Holds only listeners added at run time; Unity's UnityEvent also calls persistent
		/// listeners set up in the inspector, which this stub lacks.
		/// </summary>
		readonly List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Calls.Add(call); }

		public void RemoveListener(UnityAction call) { m_Calls.RemoveAll(c => c == call); }

		public void Invoke()
		{
			foreach (var call in m_Calls.ToArray())
				call();
		}
	}

	/// <summary>
	/// Unlike Unity's UnityEvent&lt;T0&gt;, this stub has no RemoveListener, so a listener added
	/// here cannot be taken off.
	/// </summary>
	public abstract class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (var call in m_Calls.ToArray())
				call(arg0);
		}
	}
}
