/*
 * Tracks one pending operation as an enumerator that keeps advancing while finished is false, so a
 * caller iterating it waits until finished is set.
 */
using System.Collections;
namespace Dobble.WelviNor
{
	internal class ResultHandle : IEnumerator
	{
		public ResultHandle()
		{
		}
		public Error error
		{
			get;
			set;
		}
		public object data
		{
			get;
			set;
		}
		public bool finished
		{
			get;
			internal set;
		}
		public object Current
		{
			get
			{
				return null;
			}
		}
		public bool MoveNext()
		{
			return !this.finished;
		}
		/// <summary>
		/// Clears all three values so the same handle can be waited on again.
		/// </summary>
		public virtual void Reset()
		{
			this.data = null;
			this.error = null;
			this.finished = false;
		}
	}
}
