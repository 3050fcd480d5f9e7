/*
 * Contract for creating the transfer queue, media segments and media buffers.
 */
namespace MediaExchangeProxy
{    
    public interface  IMediaFactory
    {       
        IMediaTransferQueue CreateMediaTransferQueue();
        IMediaSegment CreateMediaSegment();
        IMediaBuffer CreateMediaBuffer();
    }
}
