/*
 * Periodically re-synchronizes one repository's software, firmware and user/group profiles with
 * the local user managers, driven by the MTTimerThread base class. The base class raises
 * evtTimeUp, which runs execTimeUpEvent. That method checks repository access and renews the
 * package managers. It then reconciles each user manager's group and user profiles, either through
 * execCheckRepoProfile or, after a path change or a call from MTPackageControlForm, through the
 * add-only execCheckRepoProfile2. intLockSemaphore, shared with SkipON and SkipOFF, keeps checks
 * from overlapping, and _dtmLastUpdt, stamped at each check, feeds getNextInterval to schedule the
 * next one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ManagerTool.Common;
using ManagerTool.Management;
using ManagerTool.Repository;
using ManagerTool.User;
using ManagerTool.ManagerToolGUI;
using DSS.DSSLogger;

namespace ManagerTool.Repository
{
    public class MTRepositoryWatchThread : MTTimerThread
    {
        /// <summary>
        /// Serializes whole check runs in execTimeUpEvent and is held for the full duration of a
        /// check.
        /// </summary>
        private object thisLock = new object();

        private IDssLog logging = LogManager.GetFileLogger(ComponentType.ODMSService);
        /// <summary>
        /// Null means no check has run since doTimerProc or doTimerProcInError, which makes
        /// getNextInterval return 0.
        /// </summary>
        private MTDTMClass _dtmLastUpdt;			//	The last update date and time.
        /// <summary>
        /// 0 when idle, nonzero while a check runs or SkipON holds it; execTimeUpEvent returns
        /// early whenever it is nonzero, and SkipOFF or the end of a check reset it to 0.
        /// </summary>
        private int intLockSemaphore;
        /// <summary>
        /// While true, every user manager is rebuilt by execCheckRepoProfile2; it is cleared only
        /// after a check completes without throwing, so a failed check leaves it set for the next
        /// run.
        /// </summary>
        private bool _blnRepositoryPathChange = false;

        private MTRepositoryManager _clsRepository;		// Repository Class

        /// <summary>
        /// The add event fires at check start, the value event reports 10, 40, 75, 90 and 99, and
        /// the remove event fires from the finally block, so the bar is removed even when a check
        /// fails.
        /// </summary>
        public delegate void RepoProgressBarAddEventHandler(string strRepositoryName);
        public event RepoProgressBarAddEventHandler evRepotProgressBarAdd;
        public delegate void RepoProgressBarRemoveEventHandler(string strRepositoryName);
        public event RepoProgressBarRemoveEventHandler evtRepoProgressBarRemove;
	
        public delegate void RepoProgressBarSetValueEventHandler(string strRepositoryName, int value);
        public event RepoProgressBarSetValueEventHandler evtRepoProgressBarValue;
   

       /// <summary>
        /// To set the value of the _blnRepositoryPathChange
        /// </summary>
        public bool blnRepositoryPathChange
        {
            set { _blnRepositoryPathChange = value; }
        }

        /// <summary>
        /// To get the repository manger
        /// </summary>
        public MTRepositoryManager clsRepository
        {
            get { return _clsRepository; }
        }

        /// <summary>
        /// Updating interval by minute unit
        /// </summary>
        private int iWatchIntervalByMinute
        {
            // Integer division: an Interval of 150 gives 2 minutes, and anything below 60 gives 0,
            // making the next check due at once.
            get { return _clsRepository.Interval / 60; }
        }
        
        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="clsRepository"></param>
        public MTRepositoryWatchThread(MTRepositoryManager clsRepository)
        {
            // Each timer tick raised by the base class runs execTimeUpEvent through this
            // subscription.
            evtTimeUp += new MTTimerThread.MTEventHandler(execTimeUpEvent);
            this._clsRepository = clsRepository;
        }
        
        public void doTimerProc()
        {
            // Clearing the last update makes getNextInterval return 0 until a check runs.
            _dtmLastUpdt = null;
            startAutoUpdate();
        }

        public void doTimerProcInError()
        {
            _dtmLastUpdt = null;
            // Unlike doTimerProc, this also resets the base class's first-start flag before
            // restarting.
            _blnCalledFirstStartFlg = false;
            startAutoUpdate();
        }

        /// <summary>
        /// When the clock is up
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event Parameter</param>
        public void execTimeUpEvent(Object sender, EventArgs e)
        {
            // Fast check outside the lock: a running check or a SkipON hold makes this tick do
            // nothing.
            if (intLockSemaphore != 0) return;//skip
            
            MTPackageManager clsSWManager, clsFWManager;
            MTUserManagers clsUserManagers;
            MTUserManager clsLastUserManagers = null;

            lock(thisLock)
            {
                // Rechecked under the lock: only the caller that moves the counter from 0 to 1
                // proceeds, and any other backs its increment out.
                Interlocked.Increment(ref intLockSemaphore);
                if (intLockSemaphore != 1)
                {
                    intLockSemaphore--;
                    return;
                }


                // A first run creates a fresh MTDTMClass; later runs stamp the current time, to
                // which getNextInterval adds the watch interval.
                if (_dtmLastUpdt == null)	//The oldest updated.
                {
                    _dtmLastUpdt = new MTDTMClass();
                }
                else //Set the current date and time to the _dtmLastUpdt.
                {
                    _dtmLastUpdt.setNowDTM();
                }

                // Marked available up front; the catch block sets it false if any step below
                // throws.
                _clsRepository.blnAvailable = true;

                //Check of one Repository start.
                logging.Info("MTRepositoryWatchThread", "execTimeUpEvent", "Check START name=[{0}] Time[{1}].", clsRepository.Name, System.DateTime.Now.ToLongTimeString());

                try
                {
                    NotifyCheckStart();

                    // Any nonzero result aborts the check: an ODMS service repository throws a
                    // service exception naming the repository, any other type throws an access
                    // exception naming its path, and both reach the catch block.
                    if (clsRepository.CheckRepositoryAccess(clsRepository.strRepositoryPath) != 0)
                    {
                        if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
                        {
                            throw new MTRepositoryServiceException(_clsRepository.Name);
                        }
                        else
                        {
                            throw new MTRepositoryAccessException(_clsRepository.strRepositoryPath);
                        }
                    }

                    // Re-Check the Software
                    NotifyCheckingProgress(10);
                    clsSWManager = clsRepository.clsMTSoftwareManager;
                    // Both package managers are renewed before the profile loop, which later uses
                    // them to create update XML and delete publish groups.
                    clsSWManager.renewInstance();
                    clsFWManager = clsRepository.clsMTFirmwareManager;
                    clsFWManager.renewInstance();
                    NotifyCheckingProgress(40);

                    // Re-Check the each Profile
                    clsUserManagers = clsRepository.clsUserManagers;

                    foreach (MTUserManager clsUsrMgr in clsUserManagers.hstManagerCls.Values)
                    {
                        clsLastUserManagers = clsUsrMgr;
                        // A pending path change, or a sender that is an MTPackageControlForm,
                        // selects the add-only rebuild; other callers get the full add, delete and
                        // update reconciliation.
                        if (_blnRepositoryPathChange || sender is MTPackageControlForm)
                        {
                            execCheckRepoProfile2(clsUsrMgr);
                        }
                        else
                        {
                            execCheckRepoProfile(clsUsrMgr);
                        }
                        // Reports 75 after each manager, so with several managers the bar stays at
                        // 75 rather than advancing.
                        NotifyCheckingProgress(75);
                    }

                    // Inform UserManager of the data.
                    NotifyCheckingProgress(90);
                    // Only the last manager iterated sends the change event, once per check; with
                    // no managers the reference stays null and no event is sent.
                    if (clsLastUserManagers != null)
                    {
                        clsLastUserManagers.sendChangeDataEvent(null);
                    }

                    NotifyCheckingProgress(99);

                    if (_blnRepositoryPathChange)
                    {
                        _blnRepositoryPathChange = false;
                    }
                }
                catch (Exception ex)
                {
                    logging.Error("MTRepositoryWatchThread", "execTimeUpEvent", "Repo name=[{0}] ex.message[{1}].", clsRepository.Name, ex.Message);
                    _clsRepository.blnAvailable = false;
                    // Rethrown after logging, so the caller sees the failure; the finally block
                    // still resets the semaphore and removes the progress bar.
                    throw;
                }
                finally
                {
                    // Reset to 0 on each exit from the try block, success or failure, so the next
                    // tick can run.
                    intLockSemaphore = 0;
                    logging.Info("MTRepositoryWatchThread", "execTimeUpEvent", "Check END. name=[{0}] Time[{1}].", clsRepository.Name, System.DateTime.Now.ToLongTimeString());
                    NotifyCheckEnd();
                }
            }
        }
        
        public bool SkipON()
        {
            // Claims the counter only if it is 0 and returns true, after which execTimeUpEvent
            // skips ticks until SkipOFF; it returns false if a check or another hold already owns
            // the counter.
            if (Interlocked.CompareExchange(ref intLockSemaphore, 1, 0) != 0) return false;//skip
            return true;
        }

        public void SkipOFF()
        {
            // Releases unconditionally, even if this caller's SkipON returned false.
            intLockSemaphore = 0;
        }

        /// <summary>
        /// Getting NextProccess Interval
        /// </summary>
        /// <returns></returns>
        protected override long getNextInterval()
        {
            // No check has run yet, so the next one is due immediately.
            if (_dtmLastUpdt == null) return 0;

            // Example: a last update at 10:00 with a 5-minute interval gives 10:05; at 10:03 this
            // returns 120000 ms, and at 10:06 the negative span is clamped to 0.
            DateTime dtmNextTime = _dtmLastUpdt.dtmValue.AddMinutes(iWatchIntervalByMinute);
            TimeSpan timeInterval;
            try
            {
                timeInterval = dtmNextTime.Subtract(DateTime.Now);
                if (timeInterval.TotalMilliseconds < 0) return (0);
            }
            catch (ArgumentOutOfRangeException)
            {
                return (0);
            }

            return ((long)timeInterval.TotalMilliseconds);
        }

        /// <summary>
        /// Getting Timer Interval
        /// </summary>
        /// <returns></returns>
        protected override long getTimerInterval()
        {
            // Converts the whole-minute interval to milliseconds by offsetting from DateTime's
            // zero value; 5 minutes gives 300000.
            DateTime dtmBase = new DateTime();
            DateTime dtmNext = dtmBase.AddMinutes(iWatchIntervalByMinute);
            return ((long)dtmNext.Subtract(dtmBase).TotalMilliseconds);
        }

        /// <summary>
        /// Check each user profile.
        /// </summary>
        /// <param name="objUsrMgr">User Manager</param>
        protected virtual void execCheckRepoProfile(MTUserManager objUsrMgr)
        {
            List<MTProfileClass> lotmpRepoProf;
            // First pass reconciles group profiles by comparing the user manager's local list with
            // the repository's list.
            List<MTProfileClass> lotmpLocalProf = objUsrMgr.getLoGroupProfileList(MTUserManager.dlgSelOpt_All)
                .ConvertAll(MTUserManager.dlgConvertListToProf);
            List<MTProfileClass> lotmpRemoveProf;
            List<MTProfileClass> lotmpAddedProf;
            List<MTProfileClass> lotmpUpdatedProf;

            // An ODMS service repository is read and compared through the RS variants; other types
            // read from the repository with the local list passed in.
            if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
            {
                lotmpRepoProf = clsRepository.getProfileListFromRS(typeof(MTGroupProfile), objUsrMgr.enumManagerType);
                lotmpAddedProf = clsRepository.selectAddedUserListRS(lotmpRepoProf, lotmpLocalProf);
                lotmpRemoveProf = clsRepository.selectDeletedUserListRS(lotmpRepoProf, lotmpLocalProf);
                lotmpUpdatedProf = clsRepository.selectUpdatedUserListRS(lotmpRepoProf, lotmpLocalProf);
            }
            else
            {
                lotmpRepoProf = clsRepository.getProfileList(typeof(MTGroupProfile), objUsrMgr.enumManagerType, lotmpLocalProf);
                lotmpAddedProf = clsRepository.selectAddedUserList(lotmpRepoProf, lotmpLocalProf);
                lotmpRemoveProf = clsRepository.selectDeletedUserList(lotmpRepoProf, lotmpLocalProf);
                lotmpUpdatedProf = clsRepository.selectUpdatedUserList(lotmpRepoProf, lotmpLocalProf);
            }
            // Applied in this order: additions with the false argument, then deletions, then
            // updates.
            objUsrMgr.addLoProfile(lotmpAddedProf, false);
            objUsrMgr.deleteLoProfile(lotmpRemoveProf);
            objUsrMgr.updateLoProfile(lotmpUpdatedProf);

            // Second pass repeats the same reconciliation for user profiles; its results overwrite
            // the group pass's lists.
            lotmpLocalProf = objUsrMgr.getLoUserProfileList(MTUserManager.dlgSelOpt_All)
                .ConvertAll(MTUserManager.dlgConvertListToProf);

            if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
            {
                lotmpRepoProf = clsRepository.getProfileListFromRS(typeof(MTUserProfile), objUsrMgr.enumManagerType);
                lotmpAddedProf = clsRepository.selectAddedUserListRS(lotmpRepoProf, lotmpLocalProf);
                lotmpRemoveProf = clsRepository.selectDeletedUserListRS(lotmpRepoProf, lotmpLocalProf);
                lotmpUpdatedProf = clsRepository.selectUpdatedUserListRS(lotmpRepoProf, lotmpLocalProf);
            }
            else
            {
                lotmpRepoProf = clsRepository.getProfileList(typeof(MTUserProfile), objUsrMgr.enumManagerType, lotmpLocalProf);
                lotmpAddedProf = clsRepository.selectAddedUserList(lotmpRepoProf, lotmpLocalProf);
                lotmpRemoveProf = clsRepository.selectDeletedUserList(lotmpRepoProf, lotmpLocalProf);
                lotmpUpdatedProf = clsRepository.selectUpdatedUserList(lotmpRepoProf, lotmpLocalProf);
            }

            objUsrMgr.addLoProfile(lotmpAddedProf, false);
            objUsrMgr.deleteLoProfile(lotmpRemoveProf);
            objUsrMgr.updateLoProfile(lotmpUpdatedProf);

            String strTopGroupName = objUsrMgr.strTopGroupName;
            // Only the user pass's additions get update XML, one for the software manager and one
            // for the firmware manager, under the top group name.
            foreach (MTProfileClass rmProfClass in lotmpAddedProf)
            {
                this.clsRepository.createGroupXUpdateXML(strTopGroupName, rmProfClass.getKeyStr(), this.clsRepository.clsMTSoftwareManager);
                this.clsRepository.createGroupXUpdateXML(strTopGroupName, rmProfClass.getKeyStr(), this.clsRepository.clsMTFirmwareManager);
            }

            // Each removed user profile's publish group is deleted from both package managers by
            // key, and its update XML is deleted by login ID.
            foreach (MTProfileClass rmProfClass in lotmpRemoveProf)
            {
                MTPackageManager clsSWManager = this.clsRepository.clsMTSoftwareManager;
                clsSWManager.deletePublishGroup(strTopGroupName, rmProfClass.getKeyStr());
                clsSWManager = this.clsRepository.clsMTFirmwareManager;
                clsSWManager.deletePublishGroup(strTopGroupName, rmProfClass.getKeyStr());

                this.clsRepository.deleteGroupXUpdateXML(strTopGroupName, rmProfClass.clsUserIdentifier.strLoginID);
            }
         }

          /// <summary>
        /// Check each user profile.
        /// </summary>
        /// <param name="objUsrMgr">User Manager</param>
        protected virtual void execCheckRepoProfile2(MTUserManager objUsrMgr)
        {
  
            // Called before any comparison; unlike execCheckRepoProfile, this method only adds
            // profiles and never deletes or updates them.
            objUsrMgr.initProfile();
            List<MTProfileClass> lotmpRepoProf;
            List<MTProfileClass> lotmpLocalProf = objUsrMgr.getLoGroupProfileList(MTUserManager.dlgSelOpt_All)
                .ConvertAll(MTUserManager.dlgConvertListToProf);
            List<MTProfileClass> lotmpAddedProf;
 
            if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
            {
                lotmpRepoProf = clsRepository.getProfileListFromRS(typeof(MTGroupProfile), objUsrMgr.enumManagerType);
                // Here the non-RS selectAddedUserList is used for both repository types, unlike
                // execCheckRepoProfile.
                lotmpAddedProf = clsRepository.selectAddedUserList(lotmpRepoProf, lotmpLocalProf);
            }
            else
            {
                lotmpRepoProf = clsRepository.getProfileList(typeof(MTGroupProfile), objUsrMgr.enumManagerType, lotmpLocalProf);
                lotmpAddedProf = clsRepository.selectAddedUserList(lotmpRepoProf, lotmpLocalProf);
            }
 
            objUsrMgr.addLoProfile(lotmpAddedProf, false);

            lotmpLocalProf = objUsrMgr.getLoUserProfileList(MTUserManager.dlgSelOpt_All)
                .ConvertAll(MTUserManager.dlgConvertListToProf);
 
            if (clsRepository.emRepositoryType == RepositoryType.ODMS_Service)
            {
                lotmpRepoProf = clsRepository.getProfileListFromRS(typeof(MTUserProfile), objUsrMgr.enumManagerType);
            }
            else
            {
                lotmpRepoProf = clsRepository.getProfileList(typeof(MTUserProfile), objUsrMgr.enumManagerType, lotmpLocalProf);
            }

            lotmpAddedProf = clsRepository.selectAddedUserList(lotmpRepoProf, lotmpLocalProf);

            objUsrMgr.addLoProfile(lotmpAddedProf, false);
    
            String strTopGroupName = objUsrMgr.strTopGroupName;
            
            // As in execCheckRepoProfile, update XML is created for the added user profiles under
            // both package managers, and nothing is deleted.
            foreach (MTProfileClass rmProfClass in lotmpAddedProf)
            {
                this.clsRepository.createGroupXUpdateXML(strTopGroupName, rmProfClass.getKeyStr(), this.clsRepository.clsMTSoftwareManager);
                this.clsRepository.createGroupXUpdateXML(strTopGroupName, rmProfClass.getKeyStr(), this.clsRepository.clsMTFirmwareManager);
            }
 
       }

        #region Created Repository Events to notify GUI

        private void NotifyCheckStart()
        {
            // Each notifier invokes its event only if a handler is attached, passing the
            // repository name.
            if (evRepotProgressBarAdd != null)
            {
                evRepotProgressBarAdd(this.clsRepository.Name);
            }
        }

        private void NotifyCheckingProgress(int value)
        {
            if (evtRepoProgressBarValue != null)
            {
                evtRepoProgressBarValue(this.clsRepository.Name, value);
            }
        }

        private void NotifyCheckEnd()
        {
            if (evtRepoProgressBarRemove != null)
            {
                evtRepoProgressBarRemove(this.clsRepository.Name);
            }
        }
        #endregion

    }
}
