/*
 * Pool state of a segment: Free segments can be filled by Push, Allocated ones hold queued data.
 */
namespace MediaExchangeProxy
{
    public enum MediaSegmentState
    {
        Free =0,
        Allocated =1
    }
}
