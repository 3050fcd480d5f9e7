/*
 * Bounded queue of audio samples copied from unmanaged memory into pooled segments. Push takes a
 * Free segment from the pool, copies the bytes, adds the segment at the front and marks it
 * Allocated; Pop and Peek read from the back, so samples leave oldest first. When a fixed-size
 * queue is full, the oldest sample is dropped, its segment reused and OnOverflow raised. Segment
 * state links the pool and the list: Push marks what it queues Allocated, and removals mark it
 * Free again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MediaExchangeProxy
{
    internal class MediaTransferQueue : IMediaTransferQueue
    {
        MediaPool _mediaPool;
        bool _bFixedSize;
        int _nSize;
        LinkedList<IMediaSegment> _lstQueue;
        public event EventHandler OnReceiveSample;
        public event EventHandler OnOverflow;
        /// <summary>
        /// Empty handlers are subscribed so raising either event never meets a null delegate;
        /// defaults are a fixed size of DefaultQueueSize with a pool of DefaultMediaPoolSize
        /// segments.
        /// </summary>
        public MediaTransferQueue()
        {
            _lstQueue = new LinkedList<IMediaSegment>();
            _bFixedSize = false;
            _mediaPool = MediaPool.Create(Constants.DefaultMediaPoolSize);
            OnReceiveSample += new EventHandler(MediaTransferQueue_OnReceiveSample);
            OnOverflow += new EventHandler(MediaTransferQueue_OnOverflow);
            _bFixedSize = true;
            _nSize = Constants.DefaultQueueSize;
        }

        void MediaTransferQueue_OnReceiveSample(object sender, EventArgs e)
        {
            
        }
        void MediaTransferQueue_OnOverflow(object sender, EventArgs e)
        {
            
        }

        public bool FixedSize
        {
            get
            {
                return _bFixedSize;
            }
            set
            {
                _bFixedSize = value;
            }
        }

        public int MaxSize
        {
            get
            {
                return _nSize;
            }
            // A changed value replaces the pool with one of that many Free segments, a negative
            // value becoming zero; with an empty pool Push always returns false.
            set
            {
                if (value!=_nSize) 
                {
                    _mediaPool = MediaPool.Create(Math.Max(value, 0));
                }
                _nSize = value;   
            }
        }

        public int Size
        {
            get { return _lstQueue.Count; }
        }

        /// <summary>
        /// Returns false only when no free segment exists and none is freed by dropping the oldest
        /// sample of a full fixed-size queue. The result of WriteData is ignored, so a failed copy is
        /// still queued.
        /// </summary>
        public bool Push(IntPtr ptrBuffer, int nSize)
        {

            IMediaSegment mediaSegment = _mediaPool.Find(MediaSegmentState.Free);
            // Example with 16 queued and all 16 segments Allocated: Find gives null, so the oldest
            // sample at the back is dropped, its segment freed and then found again.
            if (mediaSegment == null && _bFixedSize && _lstQueue.Count > 0 && _lstQueue.Count >= _nSize)
            {
                OnOverflow(this,null);
                _lstQueue.Last.Value.State = MediaSegmentState.Free;
                _lstQueue.RemoveLast();
                mediaSegment = _mediaPool.Find(MediaSegmentState.Free);
            }
            if (mediaSegment == null)
            {
                return false;
            }
            IMediaBuffer mediaBuffer = mediaSegment.Buffer;
            mediaBuffer.WriteData(ptrBuffer, nSize);
            mediaSegment.Buffer = mediaBuffer;
            _lstQueue.AddFirst(mediaSegment);
            mediaSegment.State = MediaSegmentState.Allocated;
            // Covers a Free segment existing while the list already held MaxSize items, for
            // example after MaxSize was lowered and the pool rebuilt.
            if (_bFixedSize && (_lstQueue.Count > _nSize))
            {
                OnOverflow(this,null);
                IMediaSegment firstSegment = _lstQueue.Last.Value;
                firstSegment.State = MediaSegmentState.Free;
                _lstQueue.RemoveLast();
            }
            OnReceiveSample(this,null);
            return true; 
        }

        public bool _Push(IMediaSegment mediaSegment)
        {
            _lstQueue.AddFirst(mediaSegment);
            _bFixedSize = true;
            _nSize = 5;
            if (_bFixedSize && (_lstQueue.Count > _nSize))
            {
                OnOverflow(this, null);
                _lstQueue.RemoveLast();
            }
            OnReceiveSample(this, null);
            return true;
        }

        /// <summary>
        /// The returned segment is already Free, so the next Push may reuse it and overwrite its
        /// buffer; on an empty queue Last is null and this throws NullReferenceException, as does
        /// Peek.
        /// </summary>
        public IMediaSegment Pop()
        {
            IMediaSegment mediaSegment = _lstQueue.Last.Value;            
            mediaSegment.State = MediaSegmentState.Free;
            _lstQueue.RemoveLast();
            return mediaSegment; 
        }

        public IMediaSegment Peek()
        {
            return _lstQueue.Last.Value;
        }

        /// <summary>
        /// Empties the list and marks its segments free.
        /// </summary>
        public void Reset()
        {
            foreach (IMediaSegment segment in _lstQueue)
            {
                segment.State = MediaSegmentState.Free;
            }
            _lstQueue.Clear();
        }
    }
}
