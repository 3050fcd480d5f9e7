using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace LAService
{
    /// <summary>
    /// セッション問い合わせスレッドの処理を記述したクラス
    /// </summary>
    class LAQueryThread
    {
        private const string cXML_ACCOUNT_NAME = "name";    // 鉄道会社名要素名
        private const string cXML_ACCOUNT_PC = "pc";        // WSのPC名要素名
        private const string cXML_ACCOUNT_IP = "ip_address";   // リモートIPアドレス要素名
        private const string cXML_ACCOUNT_PORT = "port";    // リモートのポート要素名
        private const string cXML_ACCOUNT_MODULE = "module";    // モジュール名（DLL名）要素名

        private LAQueue _clsLAQueue;
        /// <summary>
        /// One account entry; its child elements name, pc, ip_address, port and module fill the
        /// query.
        /// </summary>
        private XmlNode _clsXN;

        // コンストラクタ
        public LAQueryThread(LAQueue clsLAQueue, XmlNode clsXN)
        {
            _clsLAQueue = clsLAQueue;
            _clsXN = clsXN;
        }

        // スレッド本体
        public void QueryThread()
        {
            int intSize = 1024;
            byte[] bytRecvBuff = new byte[intSize];
            int intReadSize = 0;
            string strRecvBuff = "";
            HttpWebRequest httpWReq = null;
            HttpWebResponse httpWRes = null;

            string strName;
            string strPC;
            string strIp;
            string strPort;
            string strModule;
            WebExceptionStatus enumWebExceptionStatus = WebExceptionStatus.Success;

            // ディスカバリ情報を元にクエリコマンド作成
            if (_clsXN.SelectSingleNode(cXML_ACCOUNT_NAME) == null)
            { strName = ""; }
            else
            { strName = _clsXN.SelectSingleNode(cXML_ACCOUNT_NAME).InnerText; }

            if (_clsXN.SelectSingleNode(cXML_ACCOUNT_PC) == null)
            { strPC = ""; }
            else
            { strPC = _clsXN.SelectSingleNode(cXML_ACCOUNT_PC).InnerText; }

            if (_clsXN.SelectSingleNode(cXML_ACCOUNT_IP) == null)
            { strIp = ""; }
            else
            { strIp = _clsXN.SelectSingleNode(cXML_ACCOUNT_IP).InnerText; }

            if (_clsXN.SelectSingleNode(cXML_ACCOUNT_PORT) == null)
            { strPort = ""; }
            else
            { strPort = _clsXN.SelectSingleNode(cXML_ACCOUNT_PORT).InnerText; }

            if (_clsXN.SelectSingleNode(cXML_ACCOUNT_MODULE) == null)
            { strModule = ""; }
            else
            { strModule = _clsXN.SelectSingleNode(cXML_ACCOUNT_MODULE).InnerText; }

            StringBuilder sb = new StringBuilder();

            // XML文書を作成
            sb.Append(@"<?xml version=""1.0"" encoding=""UTF-8"" ?>");
            sb.Append(@"<dss_service revision=""0001"">");
            sb.Append(@"<request name=""query_reg_account""/>");
            sb.Append(@"<data>");
            sb.Append(@"<acc>");
            sb.Append(String.Format(@"<name>{0}</name>", strName));
            sb.Append(String.Format(@"<pc>{0}</pc>", strPC));
            sb.Append(String.Format(@"<ip_address>{0}</ip_address>", strIp));
            sb.Append(String.Format(@"<port>{0}</port>", strPort));
            sb.Append(String.Format(@"<module>{0}</module>", strModule));
            sb.Append(@"<status></status>");
            sb.Append(@"<datetime></datetime>");
            sb.Append(@"</acc>");
            sb.Append(@"</data>");
            sb.Append(@"</dss_service>");

            Stream stmReqStrm;
            byte[] bytes;

            // 送り先を取得する
            try
            {
                string url = "http://" + _clsXN.SelectSingleNode(cXML_ACCOUNT_IP).InnerText + ":" + _clsXN.SelectSingleNode(cXML_ACCOUNT_PORT).InnerText + "/";
                // HttpWebRequest オプジェクトの作成
                httpWReq = (HttpWebRequest)WebRequest.Create(url);

                // コンテントタイプを指定する
                httpWReq.ContentType = "text/xml";

                // メソッドに POST を指定する
                httpWReq.Method = "POST";

                //////// リモートIP:portへ要求送信
                // 送信データを書き込むためのストリーム取得
                stmReqStrm = httpWReq.GetRequestStream();

                // POST するデータをバイト型配列に格納
                System.Text.Encoding enc = System.Text.Encoding.UTF8;
                bytes = enc.GetBytes(sb.ToString());

                // 取得したストリームにデータを書き込む
                stmReqStrm.Write(bytes, 0, bytes.Length);

                // 要求コマンドログ出力
                ApplicationLog.LogSendCommand(sb.ToString());

                stmReqStrm.Close();

                // 送信コマンドのタイムアウト値を指定
                httpWReq.Timeout = 1000;

                // HttpWebResponse オブジェクトの取得
                httpWRes = (HttpWebResponse)httpWReq.GetResponse();

            }
            catch (System.ArgumentException)
            {
                ApplicationLog.Error("LAQueryThread", ApplicationLog.cHTTPSendErrorMessage);
                return;
            }
            catch (System.IO.IOException)
            {
                ApplicationLog.Error("LAQueryThread", ApplicationLog.cHTTPSendErrorMessage);
                return;
            }
            catch (System.NotSupportedException)
            {
                ApplicationLog.Error("LAQueryThread", ApplicationLog.cHTTPSendErrorMessage);
                return;
            }
            catch (ObjectDisposedException)
            {
                ApplicationLog.Error("LAQueryThread", ApplicationLog.cHTTPSendErrorMessage);
                return;
            }
            catch (System.Net.WebException Ex)
            {
                enumWebExceptionStatus = Ex.Status;
            }
            catch (System.Exception)
            {
                ApplicationLog.Error("LAQueryThread", ApplicationLog.cHTTPSendErrorMessage);
                return;
            }


            // 送信エラー時にダミーのセッション情報を作成する
            if (enumWebExceptionStatus != WebExceptionStatus.Success)
            {
                // セッション問い合わせ無応答エラー時のダミー応答を作成
                try
                {
                    strRecvBuff = MakeQueryDummyResponseMessage(strName, strPC,
                                                                strIp, strPort, strModule);
                    if (strRecvBuff != String.Empty)
                    {
                        CmdData SetDataStruct = new CmdData();
                        SetDataStruct.blnRequest = false;
                        SetDataStruct.strData = strRecvBuff;
                        SetDataStruct.clsTC = null;
                        _clsLAQueue.Enqueue(SetDataStruct);
                    }
                }
                catch (System.Exception)
                {
                }
                // No retry follows a failed query.
                return;
            }

            // 受信結果を受け取るストリームを取得
            try
            {
                Stream stmResStrm = httpWRes.GetResponseStream();
                // One Read of at most 1024 bytes is taken as the whole reply.
                intReadSize = stmResStrm.Read(bytRecvBuff, 0, intSize);
                // Decoded with code page 932, not the UTF-8 used for the request.
                strRecvBuff = Encoding.GetEncoding(932).GetString(bytRecvBuff, 0, intReadSize);

                // 受信応答コマンドログ出力
                ApplicationLog.LogReceiveCommand(strRecvBuff);

                // Replies carry no TcpClient; clsTC null marks them as not tied to an HTTP client.
                CmdData SetDataStruct = new CmdData();
                SetDataStruct.blnRequest = false;
                SetDataStruct.strData = strRecvBuff;
                SetDataStruct.clsTC = null;
                _clsLAQueue.Enqueue(SetDataStruct);
            }
            catch (System.IO.IOException)
            {
                ApplicationLog.Error("LAQueryThread", ApplicationLog.cHTTPRecvErrorMessage);
                return;
            }
            catch (ObjectDisposedException)
            {
                ApplicationLog.Error("LAQueryThread", ApplicationLog.cHTTPRecvErrorMessage);
                return;
            }
            catch (System.Exception)
            {
                ApplicationLog.Error("LAQueryThread", ApplicationLog.cHTTPRecvErrorMessage);
                return;
            }
            finally
            {
                httpWRes.Close();
            }
        }

        /// <summary>
        /// クエリコマンド送信より要求した時にTimeOut等にて不正応答となった場合に、クライアントにダミー応答を送る
        /// </summary>
        /// <remarks>
        /// 仕様）
        ///   クエリコマンド要求リトライはしない。
        /// </remarks>
        private string MakeQueryDummyResponseMessage(string strName, string strPC, string strIp, string strPort, string strModule)
        {
            // Same acc fields as the query but under a response element, with status and result
            // filled in and no datetime element.
            StringBuilder sb = new StringBuilder();
            try
            {
                // ヘッダだけ作る
                sb.Append(@"<?xml version=""1.0"" encoding=""UTF-8"" ?>" + @"<dss_service revision=""0001"">");
                sb.Append(@"<response name=""query_reg_account""/>");
                sb.Append("<data>");
                sb.Append("<acc>");
                sb.Append(String.Format("<name>{0}</name>", strName));
                sb.Append(String.Format("<pc>{0}</pc>", strPC));
                sb.Append(String.Format("<ip_address>{0}</ip_address>", strIp));
                sb.Append(String.Format("<port>{0}</port>", strPort));
                sb.Append(String.Format("<module>{0}</module>", strModule));
                sb.Append(String.Format("<status>{0}</status>", "00"));    // IDLE状態
                sb.Append(@"</acc>");
                sb.Append(@"</data>");
                sb.Append(@"<result>0</result>");
                sb.Append(@"</dss_service>");
            }
            catch (System.Exception)
            {
                // An empty string tells the caller to queue nothing.
                return String.Empty;
            }

            return sb.ToString();
        }
    }
}
