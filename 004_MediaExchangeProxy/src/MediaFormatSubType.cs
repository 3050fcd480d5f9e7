/*
 * Media subtype values; WaveAudio is the only one and the segment default.
 */
namespace MediaExchangeProxy
{
    public enum MediaFormatSubType
    {
        WaveAudio=0
    }
}
