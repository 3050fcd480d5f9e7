using System;
using System.Collections.Generic;

namespace ManagerTool.Update
{
    /// <summary>
    /// ManagerTool의 2.2 고도화 작업의 사항 중 Real-Sound Program을 Update하는 모듈이 추가되는 작업이 포함됨.
    /// 이의 작업요구에 대응하기 위해 설계된 Class 객체이며 이를 설계하기 위해 필요한 사항들은 아래와 같다.
    /// 
    /// 1) Real-Sound를 업데이트 하기 위하여 "Local Real-Sound Repository"의 설정이 필요하다.
    /// 
    /// 이때 Local Real-Sound Repository로 복사가 이루어지는 단위에 집중하여 다음의 형태로 Thread 가 동작해야 한다.
    /// 
    /// - Network Directory -> Local Real-Sound Repository       : File Read Thread        [A] 필요 Thread
    /// - RealSound -> Factory RealSound                         : File Move Thread        [B] 필요 Thread
    /// </summary>
    public class MTUpdateManager {
        private static MTUpdateManager _clsUpdateManager;
        private Dictionary<String, MTUpdateThread> _hstUpdateThreads = new Dictionary<string, MTUpdateThread>();

        /// <summary>
        /// 이 오브젝트에 등록된 Update Thread List.
        /// 외부에서 이 오브젝트를 참조하여 이 property를 호출하여 Key List를 참조한 후 필요한 정보를
        /// 이 object의 method에 전달할 때 사용된다.
        /// </summary>
        public Dictionary<String, MTUpdateThread> hstUpdateThreads {
            get { return this._hstUpdateThreads; }
        }
        
        /// <summary>
        /// indexer here.
        /// </summary>
        public MTUpdateThread this[String strKey] {
            get { return _hstUpdateThreads[strKey]; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        private MTUpdateManager() {
        }

        /// <summary>
        /// get this singleton class instance.
        /// </summary>
        public static MTUpdateManager getInstance() {
            // The lazy creation has no lock, so two threads calling it at once could each build an
            // instance; only the last one stays stored.
            if (_clsUpdateManager == null) {
               _clsUpdateManager = new MTUpdateManager();
            }

            return _clsUpdateManager;
        }
        
        /// <summary>
        /// Update Thread를 추가한다.
        /// </summary>
        public void addUpdateThread(MTUpdateThread clsUpdtThread) {
            // Dictionary.Add throws ArgumentException on a duplicate thread name, so a name must
            // be removed before it is added again.
            hstUpdateThreads.Add(clsUpdtThread.strThreadName, clsUpdtThread);
        }

        /// <summary>
        /// 특정한 Update Thread를 Manager에서 제거한다. 
        /// </summary>
        /// <param name="strThreadName"></param>
        public void RemoveUpdateThread(String strThreadName) {
            // Removing a name that is not registered does nothing and throws nothing.
            hstUpdateThreads.Remove(strThreadName);
        }
    }
}
