/*
 * Lets callers await a manual-reset signal: waiters get the current task, Set completes it, and
 * Reset installs a fresh source only after completion.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Gardaria.Games.WordHub
{
	public class AsyncManualResetEvent
	{
		private volatile TaskCompletionSource<bool> m_tcs = new TaskCompletionSource<bool>();

		public Task WaitAsync() { return m_tcs.Task; }

		public void Set()
		{
			m_tcs.TrySetResult(true);
		}

		public void Reset()
		{
			while (true)
			{
				var tcs = m_tcs;
				if (!tcs.Task.IsCompleted ||
					Interlocked.CompareExchange(ref m_tcs, new TaskCompletionSource<bool>(), tcs) == tcs)
					return;
			}
		}
	}
}
