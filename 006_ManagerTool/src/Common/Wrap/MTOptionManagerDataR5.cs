
/*
 * Holds the same three public references as MTOptionManagerData, but typed from OptionManagementR5
 * instead of OptionManagement.
 */
namespace ManagerTool.Common.Wrap
{
    public class MTOptionManagerDataR5
    {
        // Option Manager
        public OptionManagementR5.OptionManager _clsOptionManager;
        public OptionManagementR5.CfgIdAuthorIdentifier _clsCfgIdAuthorIdentifier;
        public OptionManagementR5.CfgIdTranscriptionistIdentifier _clsCfgIdTranscriptionistIdentifier;
        /// <summary>
        /// All three fields start null, and nothing here creates them, so a caller sets each before
        /// it is read.
        /// </summary>
        public MTOptionManagerDataR5()
        {
            _clsOptionManager = null;
            _clsCfgIdAuthorIdentifier = null;
            _clsCfgIdTranscriptionistIdentifier = null;
        }
    }
}
