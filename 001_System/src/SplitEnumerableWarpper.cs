/*
 * Presents consecutive batches of at most a given size from one shared enumerator as IEnumerable
 * views. Next creates a fresh inner enumerator per batch and pre-reads its first item with Peek,
 * so an exhausted source yields no empty batch. The inner enumerator counts the items it hands out
 * and remembers its last move result, which Next uses to decide whether another batch can start.
 */
using System.Collections;
using System.Collections.Generic;

namespace System
{
    class SplitEnumerableWarpper<T> : IEnumerable<T>
    {
        /// <summary>
        /// Inner enumerator of the current batch; null until the first Next, and replaced by each
        /// later Next that starts a batch.
        /// </summary>
        SplitEnumeratorWarpper<T> enumeratorWarpper = null;
        readonly IEnumerator<T> _enumerator;
        readonly int _size;

        public SplitEnumerableWarpper(IEnumerator<T> enumerator, int size)
        {
            _size = size;
            _enumerator = enumerator;
        }

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Enumerating before Next has run throws; enumerating the same batch twice returns the
            // same inner enumerator, which does not restart.
            if (enumeratorWarpper == null)
            {
                throw new InvalidOperationException("不能GetEnumerator，或尚未執行Next()");
            }
            return enumeratorWarpper;
        }

        public bool Next()
        {
            if (enumeratorWarpper == null)
            {
                enumeratorWarpper = new SplitEnumeratorWarpper<T>(_enumerator, _size);
                return enumeratorWarpper.Peek();
            }
            else
            {
                // The previous batch was never read, so stop instead of moving through the source
                // unread.
                if (enumeratorWarpper.MoveCount == 0)
                {
                    return false;
                }

                // The last move succeeded, so the batch was read in full or in part; Peek then
                // checks whether any item remains for a new batch.
                if (enumeratorWarpper.MoveResult)
                {
                    enumeratorWarpper = new SplitEnumeratorWarpper<T>(_enumerator, _size);
                    return enumeratorWarpper.Peek();
                }
            }

            return false;
        }


        internal class SplitEnumeratorWarpper<TClass> : IEnumerator<TClass>
        {

            readonly IEnumerator<TClass> enumerator;
            readonly int size;
            /// <summary>
            /// Set when Peek has already advanced the shared enumerator, so the first MoveNext must
            /// not advance it again.
            /// </summary>
            bool peeked;

            public int MoveCount { get; private set; }
            public bool MoveResult { get; private set; }

            public SplitEnumeratorWarpper(IEnumerator<TClass> enumerator, int size)
            {
                this.size = size;
                this.enumerator = enumerator;
            }

            TClass IEnumerator<TClass>.Current
            {
                get { return enumerator.Current; }
            }


            /// <summary>
            /// 先讀取第一筆，沒有資料時不產生此份
            /// </summary>
            public bool Peek()
            {
                return peeked = this.enumerator.MoveNext();
            }

            public bool MoveNext()
            {
                // Yields at most size items; once MoveCount reaches size this returns false
                // without touching the shared enumerator, leaving the next item for the following
                // batch.
                if (this.MoveCount < size)
                {
                    MoveResult = peeked || this.enumerator.MoveNext();
                    peeked = false;
                    if (MoveResult)
                    {
                        MoveCount += 1;
                    }
                    return MoveResult;
                }

                return false;
            }

            public object Current
            {
                get { return enumerator.Current; }
            }

            public void Reset()
            {
                // Resets the shared enumerator for all batches, not just this one.
                enumerator.Reset();
            }

            /// <summary>
            /// Does not dispose the shared enumerator; the using block in IterateExtensions.Split
            /// owns it.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
