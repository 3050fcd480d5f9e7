namespace ManagerTool.Module
{
    /// <summary>
    /// Firmware Update 모듈의 정의
    /// </summary>
    public class MTFirmUpdateModule : MTModule
    {
        /// <summary>
        /// Adds nothing to MTModule.
        /// </summary>
        public MTFirmUpdateModule()
        {
        }
        
    }
}
