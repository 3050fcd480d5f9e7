/*
 * Public entry point that wires the service together. Initialize loads the settings and sets up
 * the ODMS and DCM repositories from the paths they hold. It then subscribes the settings to path
 * changes and starts both caches. StartService opens the HTTP server on the configured port under
 * /RepositoryService/, and StopService closes the server and releases locked files in both
 * repositories.
 */
using System;

using Log = Minoza.DSS.RepositoryService.Core.Log;
using Settings = Minoza.DSS.RepositoryService.Core.Settings;
using HTTP = Minoza.DSS.RepositoryService.Core.HTTPServer;
using Cache = Minoza.DSS.RepositoryService.Core.Cache;
using RepositoryHelper = Minoza.DSS.RepositoryService.Core.Repository;

namespace Minoza.DSS.RepositoryService.Core
{
    public class RepositoryServiceCore
    {
        private RepositoryHelper.RepositoryManager repository = RepositoryHelper.RepositoryManager.Instance;
        private RepositoryHelper.RepositoryManagerDCM repositoryDCM = RepositoryHelper.RepositoryManagerDCM.Instance;
        private Cache.CacheManager cache = Cache.CacheManager.Instance;
        private Cache.CacheManagerDCM cacheDCM = Cache.CacheManagerDCM.Instance;

        private Settings.RepositoryServiceSettings settings;
        private HTTP.HttpServerMain httpServer;

        /// <summary>
        /// Must be called before StartService, because StartService reads settings.PortNo and fails
        /// while settings is null.
        /// </summary>
        public void Initialize()
        {
            // A repeated call reuses the settings object but loads again and subscribes again, so
            // each call adds the change handlers once more.
            if (this.settings == null)
            {
                this.settings = new Settings.RepositoryServiceSettings();
            }
            // Load Settings,if settings not exist, create settings file.
            this.settings.Initialize();
            
            // For ODMS Version
            // Initialize Repository
            this.repository.Initialize(this.settings.ProfileRepositoryRootPath, this.settings.UpdaterRepositoryRootPath);
            // Add Callback For Repository Path Changing
            this.repository.ChangeRepository += this.settings.ChangeRepositoryPath;
            // Build Cache
            this.cache.InitializeAsync();

            // For DCM Version
            // Initialize Repository
            this.repositoryDCM.Initialize(this.settings.DCMProfileRepositoryRootPath, this.settings.DCMUpdaterRepositoryRootPath);
            // Add Callback For Repository Path Changing
            this.repositoryDCM.ChangeRepository += this.settings.ChangeDCMRepositoryPath;
            // Initialize the cache
            this.cacheDCM.InitializeAsync();
        }

        public void StartService()
        {
            if (this.httpServer == null)
            {
                this.httpServer = new HTTP.HttpServerMain();
            }

            // The port comes from the settings loaded in Initialize.
            this.httpServer.StartServer(this.settings.PortNo, "/RepositoryService/");
        }

        public void StopService()
        {
            if (this.httpServer != null)
            {
                this.httpServer.StopServer();
            }
            // Runs even when no server was ever started, so StopService still releases the held
            // files.
            this.repository.ReleaseLockedFiles();
            this.repositoryDCM.ReleaseLockedFiles();
        }
    }
}
