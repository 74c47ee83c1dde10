/*
 * Splits one underlying enumerator into consecutive chunks of at most size items, each exposed as
 * an enumerable over the same shared source. Next must be called before every chunk: it opens a
 * new chunk and reads one item ahead to learn whether the chunk would be empty. Each chunk can be
 * enumerated only once and must be consumed before the next call to Next, because all chunks
 * advance the same source.
 */
using System.Collections;
using System.Collections.Generic;
namespace System
{
    internal class SplitEnumerableWarpper<T> : IEnumerable<T>
    {
        SplitEnumeratorWarpper<T> enumeratorWarpper;
        readonly IEnumerator<T> _enumerator;
        readonly int _size;
        public SplitEnumerableWarpper(IEnumerator<T> enumerator, int size)
        {
            this._size = size;
            this._enumerator = enumerator;
        }

        #region IEnumerable Members
        public IEnumerator GetEnumerator()
        { return ((IEnumerable<T>)this).GetEnumerator(); }
        #endregion
        #region IEnumerable<T> Members
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            if (enumeratorWarpper == null)
                throw new InvalidOperationException("不能GetEnumerator，或尚未執行Next()");
            return enumeratorWarpper;
        }
        #endregion

        public bool Next()
        {
            if (enumeratorWarpper == null)
            {
                enumeratorWarpper = new SplitEnumeratorWarpper<T>(this._enumerator, this._size);
                return enumeratorWarpper.Peek();
            }
            // A chunk that was never enumerated ends the split, so skipping a chunk stops the
            // iteration.
            if (enumeratorWarpper.MoveCount == 0)
                return false;

            // MoveResult is still true only when the last chunk stopped because it reached size;
            // if the source ran out, it is false. Example with 5 items and size 2: the chunks are
            // [1,2], [3,4] and [5], and the fourth call to Next returns false.
            if (enumeratorWarpper.MoveResult == true)
            {
                enumeratorWarpper = new SplitEnumeratorWarpper<T>(this._enumerator, this._size);
                return enumeratorWarpper.Peek();
            }
            return false;
        }
        internal class SplitEnumeratorWarpper<TClass> : IEnumerator<TClass>
        {
            readonly IEnumerator<TClass> enumerator;
            readonly int size;
            bool peeked;
            public int MoveCount { get; private set; }
            public bool MoveResult { get; private set; }
            public SplitEnumeratorWarpper(IEnumerator<TClass> enumerator, int size)
            {
                this.size = size;
                this.enumerator = enumerator;
            }

            #region IEnumerator<T> Members

            TClass IEnumerator<TClass>.Current
            {
                get { return enumerator.Current; }
            }

            #endregion

            #region IEnumerator Members

            /// <summary>
            /// 先讀取第一筆，沒有資料時不產生此份
            /// </summary>
            public bool Peek()
            {
                // Advances the source; the item read here is handed out by the first MoveNext
                // instead of moving again.
                return peeked = enumerator.MoveNext();
            }

            public bool MoveNext()
            {
                if (MoveCount < size)
                {
                    // peeked is cleared after the first call, so later calls advance the source.
                    // MoveCount stops at size even when the source has more items.
                    MoveResult = peeked || enumerator.MoveNext();
                    peeked = false;
                    if (MoveResult)
                        MoveCount++;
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
                enumerator.Reset();
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Does nothing, so that a foreach over one chunk does not dispose the shared source.
            /// </summary>
            public void Dispose()
            {
            }

            #endregion
        }
    }
}
