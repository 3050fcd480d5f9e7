
/*
 * Groups an option manager with author and transcriptionist identifier objects from
 * OptionManagement into one public holder.
 */
namespace ManagerTool.Common.Wrap
{
    public class MTOptionManagerData
    {
        // Option Manager
        public OptionManagement.OptionManager _clsOptionManager;
        public OptionManagement.CfgIdAuthorIdentifier _clsCfgIdAuthorIdentifier;
        public OptionManagement.CfgIdTranscriptionistIdentifier _clsCfgIdTranscriptionistIdentifier;
        /// <summary>
        /// Sets all three fields to null, so callers assign them before reading.
        /// </summary>
        public MTOptionManagerData()
        {
            _clsOptionManager = null;
            _clsCfgIdAuthorIdentifier = null;
            _clsCfgIdTranscriptionistIdentifier = null;
        }
    }
}
