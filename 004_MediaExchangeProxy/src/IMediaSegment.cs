/*
 * One media sample: its byte buffer, format type and subtype, untyped format object and pool state
 * (Free or Allocated).
 */
using System;

namespace MediaExchangeProxy
{
    public interface IMediaSegment
    {        
        IMediaBuffer Buffer { get; set; }
        MediaFormatSubType MediaFormatSubType { get; set; }
        MediaFormatType MediaFormatType { get; set; }
        object Format { get; set; }
        MediaSegmentState State { get; set; }
    }
}
