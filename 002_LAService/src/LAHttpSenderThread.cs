using System;
using System.Net.Sockets;
using System.Text;

namespace LAService
{
    /// <summary>
    /// HTTPの応答を行うクラス
    /// </summary>
    class LAHttpSenderThread
    {
        /// <summary>
        /// Connection accepted by the receiver; this class writes the single response on it.
        /// </summary>
        private TcpClient clsSendTC;

        /// <summary>
        /// Response body only; the status line and headers are built in SenderThread.
        /// </summary>
        private string strResponseData;

        // コンストラクタ
        public LAHttpSenderThread(TcpClient clsTC, ref string strData)
        {
            clsSendTC = clsTC;
            strResponseData = strData;
        }

        /// <summary>
        /// スレッド本体
        /// </summary>
        public void SenderThread()
        {
            // 送信用のストリームを取得する
            NetworkStream cNetStream = clsSendTC.GetStream();

            // 送信するメッセージのバイト数を取得する
            int len = System.Text.Encoding.UTF8.GetByteCount(strResponseData);

            try
            {
                // 書き込み可能にするもの、送信バッファに可用性をチェックする機能もある
                if (cNetStream.CanWrite == true)
                {
                    StringBuilder sb = new StringBuilder();
                    // Content-Length counts UTF-8 bytes of the body, not characters: "<a>é</a>" is
                    // 8 characters but 9 bytes.
                    sb.Append("HTTP/1.1 200 OK\r\nContent-Length: ");
                    sb.Append(len);
                    sb.Append("\r\nContent-Type: text/xml\r\n\r\n");
                    string strBuf = sb.ToString() + strResponseData;

                    byte[] bytBuf = new byte[System.Text.Encoding.UTF8.GetByteCount(strBuf)];
                    // 文字をbyteに変換する
                    bytBuf = System.Text.Encoding.UTF8.GetBytes(strBuf);
                    cNetStream.Write(bytBuf, 0, bytBuf.Length);

                    //応答コマンドログ出力
                    ApplicationLog.LogSendCommand(strBuf);

                    // Closing the stream from GetStream also closes the connection, which ends the
                    // response. When CanWrite is false nothing is sent and the connection is left
                    // open.
                    cNetStream.Close();
                }
            }
            catch (System.IO.IOException)
            {
                ApplicationLog.Error("LASenderThread", ApplicationLog.cHTTPSendErrorMessage);
            }
            catch (ObjectDisposedException)
            {
                ApplicationLog.Error("LASenderThread", ApplicationLog.cHTTPSendErrorMessage);
            }
            catch (System.Exception)
            {
                ApplicationLog.Error("LASenderThread", ApplicationLog.cHTTPSendErrorMessage);
            }
        }
    }
}
