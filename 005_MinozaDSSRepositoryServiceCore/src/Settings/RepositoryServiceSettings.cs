/*
 * Holds the service port and the profile and updater repository roots for both the regular and the
 * DCM repository, read from HKEY_LOCAL_MACHINE registry values. Until Initialize runs, the getters
 * return 0 and null. The two change handlers update only the updater root, in memory and in the
 * registry.
 */
using Minoza.DSS.RepositoryService.Core.Repository;
using Minoza.DSS.RepositoryService.Core.Util;

namespace Minoza.DSS.RepositoryService.Core.Settings
{
    internal class RepositoryServiceSettings
    {
        /// <summary>
        /// Used when the Port value is absent; the repository paths default to empty strings
        /// instead.
        /// </summary>
        const int defaultPortNo = 8000;
        const string REG_KEY_REPOSITORYSERVICE = @"Software\Minoza\ODMSR6\Repository Service";
        const string REG_NAME_PORTNO = "Port";
        const string REG_KEY_REPOSITORYSERVICE_REPOSITORY = @"Software\Minoza\ODMSR6\Repository Service\Repository";
        const string REG_KEY_REPOSITORYSERVICE_DCMREPOSITORY = @"Software\Minoza\ODMSR6\Repository Service\DCMRepository";
        /// <summary>
        /// The same value names are read under both repository keys, so the regular and DCM roots
        /// differ only by key.
        /// </summary>
        const string REG_NAME_PROFILE_REPOSITORY = "ProfileRepositoryPath";
        const string REG_NAME_UPDATER_REPOSITORY = "UpdaterRepositoryPath";

        int portNo;
        string profileRepositoryRootPath;
        string updaterRepositoryRootPath;
        string profileRepositoryRootPathDCM;
        string updaterRepositoryRootPathDCM;
        RedirectSettings redirectSettings = null;

        internal int PortNo
        { get { return this.portNo; } }

        internal string ProfileRepositoryRootPath
        { get { return this.profileRepositoryRootPath; } }

        internal string UpdaterRepositoryRootPath
        { get { return this.updaterRepositoryRootPath; } }

        internal string DCMProfileRepositoryRootPath
        { get { return this.profileRepositoryRootPathDCM; } }

        internal string DCMUpdaterRepositoryRootPath
        { get { return this.updaterRepositoryRootPathDCM; } }

        internal void Initialize()
        {
            this.portNo = RegistryAccessor<int>.GetRegistryValue(RegType.HKEY_LOCAL_MACHINE, RepositoryServiceSettings.REG_KEY_REPOSITORYSERVICE, RepositoryServiceSettings.REG_NAME_PORTNO, RepositoryServiceSettings.defaultPortNo);

            this.profileRepositoryRootPath = RegistryAccessor<string>.GetRegistryValue(RegType.HKEY_LOCAL_MACHINE, RepositoryServiceSettings.REG_KEY_REPOSITORYSERVICE_REPOSITORY, RepositoryServiceSettings.REG_NAME_PROFILE_REPOSITORY, string.Empty);
            this.updaterRepositoryRootPath = RegistryAccessor<string>.GetRegistryValue(RegType.HKEY_LOCAL_MACHINE, RepositoryServiceSettings.REG_KEY_REPOSITORYSERVICE_REPOSITORY, RepositoryServiceSettings.REG_NAME_UPDATER_REPOSITORY, string.Empty);

            this.profileRepositoryRootPathDCM = RegistryAccessor<string>.GetRegistryValue(RegType.HKEY_LOCAL_MACHINE, RepositoryServiceSettings.REG_KEY_REPOSITORYSERVICE_DCMREPOSITORY, RepositoryServiceSettings.REG_NAME_PROFILE_REPOSITORY, string.Empty);
            this.updaterRepositoryRootPathDCM = RegistryAccessor<string>.GetRegistryValue(RegType.HKEY_LOCAL_MACHINE, RepositoryServiceSettings.REG_KEY_REPOSITORYSERVICE_DCMREPOSITORY, RepositoryServiceSettings.REG_NAME_UPDATER_REPOSITORY, string.Empty);

            this.InitializeRedirectInfo();
        }

        /// <summary>
        /// RedirectSettings is created only once; each later Initialize call re-initializes the
        /// existing object.
        /// </summary>
        private void InitializeRedirectInfo()
        {
            if (this.redirectSettings == null)
            {
                this.redirectSettings = new RedirectSettings();
            }

            this.redirectSettings.Initialize();
        }

        internal void ChangeRepositoryPath(object sender, RepositoryEventArgs e)
        {
            // Only the updater root can be changed here. Events for any other repository type are
            // ignored and nothing is written.
            switch (e.repositoryType)
            {
                case RepositoryType.Updater:
                    this.updaterRepositoryRootPath = e.repositoryPath;
                    // The field is set before the registry write, so if the write throws, the
                    // in-memory path has already changed.
                    RegistryAccessor<string>.SetRegistryValue(RegType.HKEY_LOCAL_MACHINE, RepositoryServiceSettings.REG_KEY_REPOSITORYSERVICE_REPOSITORY, RepositoryServiceSettings.REG_NAME_UPDATER_REPOSITORY, this.updaterRepositoryRootPath);
                    break;
            }
        }

        internal void ChangeDCMRepositoryPath(object sender, RepositoryEventArgs e)
        {
            // Works the same way as ChangeRepositoryPath but for the DCM key. Neither handler
            // changes a profile root.
            switch (e.repositoryType)
            {
                case RepositoryType.Updater:
                    this.updaterRepositoryRootPathDCM = e.repositoryPath;
                    RegistryAccessor<string>.SetRegistryValue(RegType.HKEY_LOCAL_MACHINE, RepositoryServiceSettings.REG_KEY_REPOSITORYSERVICE_DCMREPOSITORY, RepositoryServiceSettings.REG_NAME_UPDATER_REPOSITORY, this.updaterRepositoryRootPathDCM);
                    break;
            }
        }    
    }
}
