/*
 * Event data for finished initialization. The constructor chosen decides whether clsRepository
 * holds a manager or stays null, and the value cannot change afterwards.
 */
using System;
using ManagerTool.Repository;

namespace ManagerTool.ManagerToolGUI
{
    /// <summary>
    /// 初期化完了の通知（MTMainForm.evtInitializeFinished）
    /// </summary>
    public class InitializeFinishedEventArgs : EventArgs
    {
        private readonly MTRepositoryManager _clsRepository;

        /// <summary>すべてのリポジトリの初期化が終わった</summary>
        public InitializeFinishedEventArgs()
        {
        }

        /// <summary>指定のリポジトリの初期化が終わった</summary>
        public InitializeFinishedEventArgs(MTRepositoryManager clsRepository)
        {
            // A null argument here gives the same result as the parameterless constructor.
            _clsRepository = clsRepository;
        }

        /// <summary>初期化の終わったリポジトリ（すべてのときはnull）</summary>
        public MTRepositoryManager clsRepository
        {
            get { return _clsRepository; }
        }
    }
}
