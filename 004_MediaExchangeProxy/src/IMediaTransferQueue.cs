/*
 * Contract for a queue of media samples copied from unmanaged memory, with an optional fixed
 * capacity and events raised on arrival and on overflow.
 */
using System;

namespace MediaExchangeProxy
{
    public interface IMediaTransferQueue 
    {
        event EventHandler OnReceiveSample;
        event EventHandler OnOverflow;

        bool FixedSize { get; set; }
        bool Push(IntPtr ptrBuffer, int nSize);
        IMediaSegment Pop();
        IMediaSegment Peek();
        int MaxSize { get; set; }
        int Size { get; }        
        void Reset();

    }
}
