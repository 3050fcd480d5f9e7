/*
 * Byte buffer that copies from an unmanaged pointer, reusing its array when the new data fits and
 * replacing the array only when larger data arrives.
 */
using System;
using System.Runtime.InteropServices;

namespace MediaExchangeProxy
{
    internal class MediaBuffer : IMediaBuffer
    {
        private byte[] _aBytes;
        private int _nSize;
        public MediaBuffer()
        {
            _aBytes = new byte[8];  
        }
        /// <summary>
        /// Only grows the array: Allocate(100) then Allocate(40) keeps the 100-byte array and sets
        /// Size to 40, so Buffer can be longer than Size.
        /// </summary>
        public void Allocate(int nSize)
        {
            if (nSize > _nSize)
            {
                _aBytes = new byte[nSize];
            }

            _nSize = nSize;
        }

        public int Size
        {
            get { return _nSize; }
        }

        public byte[] Buffer
        {
            get { return _aBytes; }
        }

        /// <summary>
        /// Any exception from Marshal.Copy is caught and reported as false; by then Size has
        /// already been set to nBytesToWrite.
        /// </summary>
        public bool WriteData(IntPtr ptrBuffer,int nBytesToWrite)
        {
            bool bOperationResult = true;
            try
            {
                Allocate(nBytesToWrite);                
                Marshal.Copy(ptrBuffer, _aBytes, 0, nBytesToWrite);
            }
            catch (Exception)
            {
                bOperationResult = false;
            }
            return bOperationResult; 
        }
    }
}
