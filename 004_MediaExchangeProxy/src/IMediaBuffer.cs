/*
 * Contract for a growable byte buffer filled by copying from unmanaged memory.
 */
using System;

namespace MediaExchangeProxy
{
    public interface IMediaBuffer
    {
        void Allocate(int nSize);
        int Size { get;}
        byte[] Buffer { get;}
        bool WriteData (IntPtr ptrBuffer,int nBytesToWrite);
    }
}
