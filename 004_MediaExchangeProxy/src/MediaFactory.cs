/*
 * Factory exposed to COM only through IMediaFactory; each call returns a new segment or buffer,
 * but the queue is one static instance shared by all factory instances.
 */
using System.Runtime.InteropServices;


namespace MediaExchangeProxy
{
    [ClassInterface(ClassInterfaceType.None)]
    public class MediaFactory : IMediaFactory
    {
        static IMediaTransferQueue m_singleInst;
        public IMediaTransferQueue CreateMediaTransferQueue()
        {
            if (m_singleInst == null)
            {
                m_singleInst = new MediaTransferQueue();
            }
            return m_singleInst;
        }

        /// <summary>
        /// Segments made here start with a null Buffer; only pool-built segments get one.
        /// </summary>
        public IMediaSegment CreateMediaSegment()
        {
            return new MediaSegment();
        }

        public IMediaBuffer CreateMediaBuffer()
        {
            return new MediaBuffer();
        }
    }
}
