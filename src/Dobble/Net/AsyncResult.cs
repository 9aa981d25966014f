using System.Collections;

namespace Dobble.Net
{
    // The pending answer of a server call: a coroutine yields on it until finished.
    public class AsyncResult<P, R, E> : IEnumerator
    {
        public R result;
        public E error;

        public bool finished { get; set; }

        public bool hasError { get { return error != null; } }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return !finished;
        }

        public void Reset()
        {
            result = default(R);
            error = default(E);
            finished = false;
        }
    }
}
