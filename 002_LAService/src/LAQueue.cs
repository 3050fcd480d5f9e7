using System.Collections;
using System.Net.Sockets;

namespace LAService
{
    /// <summary>
    /// ログ記録用の要求と応答のデータをやり取りする構造体
    /// </summary>
    public struct CmdData
    {
        /// <summary>
        /// A struct, so each Enqueue stores a boxed copy.
        /// </summary>
        public bool blnRequest;     // true:要求 false:応答
        public string strData;      // オリジナルのXMLデータ
        public TcpClient clsTC;     // 要求の場合 応答を返す接続ポインタ  応答の場合 null
    }

    /// <summary>
    /// 要求または応答のデータを格納するキュー
    /// </summary>
    class LAQueue : Queue
    {
        public void Enqueue(CmdData SetDataStruct)
        {
            lock (this.SyncRoot)
            {
                base.Enqueue(SetDataStruct);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException from the base Queue when empty. Both methods lock
        /// SyncRoot, so several threads can enqueue at once.
        /// </summary>
        public CmdData Dequeue()
        {
            CmdData SetDataStruct;
            lock (this.SyncRoot)
            {
                SetDataStruct = (CmdData)base.Dequeue();
            }
            return SetDataStruct;
        }
    }
}
