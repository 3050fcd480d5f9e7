/*
 * Media type values; Audio is the only one and the segment default.
 */
namespace MediaExchangeProxy
{
    public enum MediaFormatType
    {
        Audio=0
    }
}
