using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;

namespace LAService
{
    /// <summary>
    /// 要求を受け取るスレッドの処理を記述したクラス
    /// </summary>
    class LAHttpReceiverThread
    {
        /// <summary>
        /// Pause in milliseconds after a listener or accept error, so a failing socket does not log
        /// in a tight loop.
        /// </summary>
        private const int cThreadSleep = 1000;  // Threadスリープ時間

        private int intPortNum;

        private LAHttpReceiveChild clsLARecChild;

        private LAQueue _clsLAQueue;

        // コンストラククタ
        public LAHttpReceiverThread(LAQueue clsLAQueue)
        {
            _clsLAQueue = clsLAQueue;
        }

        /// <summary>
        /// リスナースレッド
        /// </summary>
        public void ReceiverThread()
        {
            // Stays null if setup fails, but the method then returns before the loop, so the loop
            // never sees null.
            TcpListener clsLATL = null;

            // レジストリをチェックして、UIから設定されたポート番号にする。
            try
            {
                // レジストリから待ち受けポート番号を取得する
                intPortNum = GetPortInfo();

                // Listens on all local interfaces. A port outside 0–65535 throws
                // ArgumentOutOfRangeException and a port in use gives SocketException; either ends
                // this thread after one log entry.
                clsLATL = new TcpListener(IPAddress.Any, intPortNum);
                clsLATL.Start();
            }
            catch (ArgumentOutOfRangeException)
            {
                ApplicationLog.Error("LAReceiverThread", ApplicationLog.cHTTPAcceptErrorMessage);
                Thread.Sleep(cThreadSleep);
                return;
            }
            catch (SocketException Ex)
            {
                ApplicationLog.Error("LAReceiverThread", "Socket Error socketErrorCode:" + Ex.SocketErrorCode);
                Thread.Sleep(cThreadSleep);
                return;
            }
            catch (Exception)
            {
                ApplicationLog.Error("LAReceiverThread", ApplicationLog.cHTTPAcceptErrorMessage);
                Thread.Sleep(cThreadSleep);
                return;
            }

            while (true)
            {
                try
                {
                    // Polling Pending keeps the thread in managed Sleep between checks, where
                    // Thread.Abort takes effect; a blocking AcceptTcpClient would hold the thread
                    // until a client connects.
                    if (clsLATL.Pending() == true)
                    {
                        TcpClient clsTC = null;
                        clsTC = clsLATL.AcceptTcpClient();

                        // Each connection gets its own thread. The child owns the TcpClient from
                        // here on, so it is not closed here.
                        clsLARecChild = new LAHttpReceiveChild(clsTC, _clsLAQueue);
                        Thread clsTh = new Thread(new ThreadStart(clsLARecChild.ReceiveChild));
                        clsTh.Name = "LAHttpReceiverThread - clsLARecChild.ReceiveChild";
                        clsTh.Start();
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
                catch (ThreadAbortException)
                {
                    // Abort ends the loop; the runtime re-raises the exception at the end of this
                    // catch, so the thread ends either way.
                    break;
                }
                catch (InvalidOperationException)
                {
                    ApplicationLog.Error("LAReceiverThread", ApplicationLog.cHTTPAcceptErrorMessage);
                    Thread.Sleep(cThreadSleep);
                }
                catch (SocketException Ex)
                {
                    ApplicationLog.Error("LAReceiverThread", "Socket Error socketErrorCode:" + Ex.SocketErrorCode);
                    Thread.Sleep(cThreadSleep);
                }
                catch (Exception)
                {
                    ApplicationLog.Error("LAReceiverThread", ApplicationLog.cHTTPAcceptErrorMessage);
                    Thread.Sleep(cThreadSleep);
                }
            }
        }

        /// <summary>
        /// レジストリから待ち受けポート番号を取得する
        /// </summary>
        /// <returns>待ち受けポート番号</returns>
        private int GetPortInfo()
        {
            // Read-only from HKLM. Port 80 is used when the key or the value is absent.
            const string cKeyPath = @"SOFTWARE\MINOZA\ODMSR6\License Manager";
            const string cRegKey = "ServerPort";
            const int cDefaultPort = 80;
            int intPort = cDefaultPort;

            RegistryKey cRegKeyLM;
            try
            {
                cRegKeyLM = Registry.LocalMachine.OpenSubKey(cKeyPath, false);
                if ((cRegKeyLM != null) && (cRegKeyLM.GetValue(cRegKey) != null))
                {
                    // The value must be a DWORD; a string value throws InvalidCastException, which
                    // is not caught here and ends ReceiverThread with a logged accept error.
                    intPort = (int)cRegKeyLM.GetValue(cRegKey);
                    cRegKeyLM.Close();
                }
            }
            catch (System.Security.SecurityException)
            {
                ApplicationLog.Error("LAReceiverThread", ApplicationLog.cRegistReadErrorMessage);
            }

            return intPort;
        }
    }
}
