// Stand-in for the Unity engine: MonoBehaviour, the base of game scripts (coroutines, Invoke, messages; the frame loop is in Frames).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Frames.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName)
			=> Frames.StartCoroutine(this, Frames.Invoke(this, Frames.Method(GetType(), methodName, 0), null) as IEnumerator, methodName);
		public void StopCoroutine(Coroutine routine) => Frames.StopCoroutines(c => c == routine);
		public void StopCoroutine(IEnumerator routine) => Frames.StopCoroutines(c => (object)c.m_owner == this && c.m_root == routine);
		public void StopCoroutine(string methodName) => Frames.StopCoroutines(c => (object)c.m_owner == this && c.m_method == methodName);
		public void StopAllCoroutines() => Frames.StopCoroutines(c => (object)c.m_owner == this);

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
		public void InvokeRepeating(string methodName, float time, float repeatRate)
			=> Frames.s_invokes.Add(new Frames.Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
		public void CancelInvoke() => Frames.s_invokes.RemoveAll(i => i.owner == (object)this);
		public void CancelInvoke(string methodName) => Frames.s_invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
		public bool IsInvoking() => Frames.s_invokes.Exists(i => i.owner == (object)this);
		public bool IsInvoking(string methodName) => Frames.s_invokes.Exists(i => i.owner == (object)this && i.method == methodName);
	}
}
