/*
 * Fixed set of reusable segments, each with its own buffer, handed out by state. Create builds the
 * set, Find walks it round-robin from just after the last match so successive searches spread over
 * the segments, and Reset marks every segment Free. The queue takes Free segments from it to fill
 * and frees them itself when samples leave.
 */
using System;

namespace MediaExchangeProxy
{
    public abstract class MediaPool
    {
        public static MediaPool Create(int nSize)
        {
            MediaPoolImpl result = new MediaPoolImpl();
            result.Construct(nSize);
            return result;
        }
        public abstract IMediaSegment Find(MediaSegmentState eState);
        public abstract void Reset();
    }
    internal class MediaPoolImpl : MediaPool
    {        
        private int _nLastSearhResult;
        MediaSegment[] _aSegments;
        public MediaPoolImpl()
        {            
            _nLastSearhResult = -1;
        }

        /// <summary>
        /// Must run before Find or Reset, as Create ensures; a negative nSize throws when the array
        /// is created.
        /// </summary>
        public void Construct(int nSize)
        {            
            _aSegments = new MediaSegment[nSize];
            for (int i = 0; i < nSize; i++)
            {
                MediaSegment mediaSegment = new MediaSegment();
                MediaBuffer mediaBuffer = new MediaBuffer();
                mediaSegment.Buffer = mediaBuffer;
                _aSegments[i] = mediaSegment;
            }
        }
        /// <summary>
        /// Example with 4 segments and last match 1: checks 2, 3, 0, 1 and returns the first in
        /// eState, or null once all were checked. It does not change the state of what it finds.
        /// </summary>
        public override IMediaSegment Find(MediaSegmentState eState)
        {
            IMediaSegment result;
            int nIterationsCounter = 0;
            result = null;
            int nLastSearchResult = _nLastSearhResult;
            int nCurrentResult = -1;

            while ((nIterationsCounter < _aSegments.Length))
            {
                nLastSearchResult++;
                nIterationsCounter++;
                if (nLastSearchResult == _aSegments.Length)
                    nLastSearchResult = 0;

                if (_aSegments[nLastSearchResult].State == eState)
                {
                    _nLastSearhResult = nLastSearchResult;
                    nCurrentResult = nLastSearchResult;
                    break;
                }
            }
            if (nCurrentResult != -1)
                result = _aSegments[nCurrentResult];

            return result;
        }

        /// <summary>
        /// The search position is kept, so the next Find still starts after the last match.
        /// </summary>
        public override void Reset()
        {                        
            for (int i = 0; i < _aSegments.Length; i++)
            {
                _aSegments[i].State = MediaSegmentState.Free;
            }
        }
    }
}
