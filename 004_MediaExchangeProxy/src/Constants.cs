/*
 * Default capacities for the transfer queue and its segment pool.
 */
namespace MediaExchangeProxy
{
    public class Constants
    {
        public const int DefaultQueueSize = 16;
        public const int DefaultMediaPoolSize = 16;

    }
}
