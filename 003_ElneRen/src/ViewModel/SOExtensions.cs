/*
 * Waits up to timeOut for a task's result, giving default(T) if the delay finishes first.
 */
using System;
using System.Threading.Tasks;

namespace ElneRen.ViewModel
{
	public static class SOExtensions
	{
		public static DateTime Adesso()
		{
			return DateTime.Now;
		}

		public static async Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeOut)
		{
			var first = await Task.WhenAny(task, Task.Delay(timeOut)).ConfigureAwait(false);

			if (first is Task<T> successful)
				return successful.Result;

			// The delay finished first; the original task is not cancelled and keeps running.
			return default(T);
		}
	}
}
