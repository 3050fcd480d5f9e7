using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml;

namespace LAService
{
    /// <summary>
    /// Receive処理
    /// </summary>
    /// <remarks>
    /// 仕様）
    ///   受け取るデータはHTTPリクエスト。ヘッダ部とHTTPのContent-Lengthの分のメッセージボディからなる。
    /// </remarks>
    class LAHttpReceiveChild
    {
        /// <summary>
        /// HTTP lines end in CRLF; a blank line, CRLF twice, separates the header from the body.
        /// </summary>
        private const string cHeaderDelimiter = "\r\n";     // 送信HTTPヘッダメッセージの区切り文字
        private const string cKeyWord = "Content-Length"; // 比較のキーワード
        private const string _cEncodeUTF8 = "utf-8";    // エンコードはUTF-8である事を通知する

        private TcpClient _clsRecvTC;

        private LAQueue _clsLAQueue;

        // コンストラクタ
        public LAHttpReceiveChild(TcpClient clsTC, LAQueue clsLAQueue)
        {
            _clsRecvTC = clsTC;
            _clsLAQueue = clsLAQueue;
        }

        /// <summary>
        /// レシーブ処理
        /// </summary>
        public void ReceiveChild()
        {
            int intReadSize;                   // 受信した文字数
            int intContentLengthSize = 0;       // HTTPデータ中に出てくるセット数(メッセージボディに相当)
            String strBuf;                      // 再度受信用バッファ
            Encoding cEnc;                      // 受信したbyte数をcharに変換する用

            // 256-byte chunks, so a larger request arrives over several reads.
            byte[] bytRecvBox = new byte[256];  // 受け取ったバイトデータを書き込むBOX
            CmdData clsCmdData = new CmdData(); // ログに記録する要求・応答データの構造体

            try
            {
                cEnc = Encoding.UTF8;
                Decoder cDec = cEnc.GetDecoder();
                NetworkStream cNetStream = _clsRecvTC.GetStream();

                // 受信データ格納用MemoryStreamを作成する
                MemoryStream clsMS = new MemoryStream();
                // The first Read blocks until data arrives; the loop then drains what is already
                // buffered and keeps reading until the header's blank line has arrived, so part
                // of the body may still be in flight.
                do
                {
                    // ソケットからデータを受信し、受信データストリームに書き込む
                    intReadSize = cNetStream.Read(bytRecvBox, 0, bytRecvBox.Length);
                    // 受信したデータサイズが0ならば切断
                    if (intReadSize == 0)
                    {
                        // 切断
                        break;
                    }

                    // バイトデータをメッセージストリームに代入
                    clsMS.Write(bytRecvBox, 0, intReadSize);
                }
                while (cNetStream.DataAvailable || cEnc.GetString(clsMS.ToArray()).IndexOf(cHeaderDelimiter + cHeaderDelimiter) < 0);

                // 受け取ったバイトデータを文字列へ変換
                String str = DecodeChunk(cDec, clsMS.ToArray(), (int)clsMS.Length);
                // ストリームを閉じる
                clsMS.Close();

                // 受信したデータからHTTPヘッダ部を除外してHTTPメッセージボディ部のみ取得する
                //     \r\n\r\nの４文字を検索
                int index1 = str.IndexOf(cHeaderDelimiter + cHeaderDelimiter);
                // Without a blank line (the client closed first) no body is taken and an empty
                // request is queued.
                if (index1 >= 0)
                {
                    //     該当文字が存在した場合、HTTP ヘッダ部とXML データ部に分離
                    string[] tmpHeaderArray = str.Substring(0, index1).Split(new string[] { cHeaderDelimiter }, StringSplitOptions.RemoveEmptyEntries);

                    //    'Content-Length'が入っている行を取得する
                    foreach (string tmpCompStr in tmpHeaderArray)
                    {
                        //'Content-Length'   サイズ分を取得する
                        if (tmpCompStr.StartsWith(cKeyWord, StringComparison.Ordinal))
                        {
                            //'数値について取得する
                            string s = tmpCompStr.Substring(tmpCompStr.IndexOf(":") + 1);
                            // s is everything after the first colon; with no colon IndexOf gives
                            // -1, so the whole line is parsed and fails. TryParse accepts
                            // surrounding spaces: "Content-Length: 42" yields 42. The name match
                            // is ordinal and case-sensitive, so a lower-case header is not found
                            // and the length stays 0.
                            if (int.TryParse(s, out intContentLengthSize) == false)
                            {
                                ApplicationLog.Error("LAControlThread", ApplicationLog.cHTTPRecvFormatErrorMessage);
                                BadRequestSend();
                                _clsRecvTC.Close();
                                return;
                            }
                            break;
                        }
                    }

                    // HTTPコンテンツボディのサイズ分のバイトを受け取っていなければ、残分取得したい
                    if (intContentLengthSize > 0)
                    {
                        // HTTPメッセージボディ部のみ取得するのに「改行ｘ2」分を足す
                        strBuf = str.Substring(index1 + (cHeaderDelimiter.Length * 2));

                        // 受信部のボディ部が決まった分のサイズなので
                        while (Encoding.UTF8.GetByteCount(strBuf) < intContentLengthSize)
                        {
                            // Tops up until the body reaches Content-Length bytes, e.g. 300
                            // expected with 120 received keeps reading 256-byte chunks. A closed
                            // connection stops early with a short body.
                            cNetStream = _clsRecvTC.GetStream();
                            intReadSize = cNetStream.Read(bytRecvBox, 0, bytRecvBox.Length);
                            if (intReadSize == 0)
                            {
                                break;
                            }

                            string strReceiveResidue = DecodeChunk(cDec, bytRecvBox, intReadSize);
                            strBuf = strBuf + strReceiveResidue;
                        }

                        // 受信データをXMLドキュメントで最終チェック（エラーチェッカーとして）
                        XmlDocument doc = new XmlDocument();
                        // No external DTD or entity is fetched while parsing.
                        doc.XmlResolver = null;
                        // Parsing is only a format check; malformed XML throws XmlException and
                        // answers 400. What is queued is strBuf itself, not the parsed document.
                        doc.LoadXml(strBuf);
                        // The first node must be the XML declaration; a body that starts directly
                        // with an element is rejected.
                        if (doc.FirstChild.Name != "xml")
                        {
                            ApplicationLog.Error("LAControlThread", ApplicationLog.cHTTPRecvFormatErrorMessage);
                            BadRequestSend();
                            _clsRecvTC.Close();
                            return;
                        }
                    }
                    else
                    {
                        // A zero or missing Content-Length queues an empty request instead of
                        // rejecting it.
                        strBuf = "";
                    }
                }
                else
                {
                    strBuf = "";
                }

                // 要求ログを出力
                ApplicationLog.LogReceiveCommand(strBuf);

                // キューへ要求
                clsCmdData.blnRequest = true;
                clsCmdData.strData = strBuf;
                // The connection stays open here; the reply is written to this TcpClient later.
                clsCmdData.clsTC = _clsRecvTC;
                _clsLAQueue.Enqueue(clsCmdData);
            }
            catch (NotSupportedException)
            {
                // Every failure path answers 400 and closes. BadRequestSend catches its own
                // errors, so Close always runs.
                BadRequestSend();
                _clsRecvTC.Close();
            }
            catch (ObjectDisposedException)
            {
                BadRequestSend();
                _clsRecvTC.Close();
            }
            catch (System.IO.IOException)
            {
                BadRequestSend();
                _clsRecvTC.Close();
            }
            catch (XmlException)
            {
                ApplicationLog.Error("LAControlThread", ApplicationLog.cHTTPRecvFormatErrorMessage);
                BadRequestSend();
                _clsRecvTC.Close();
            }
            catch (System.Exception)
            {
                BadRequestSend();
                _clsRecvTC.Close();
            }
            return;
        }

        /// <summary>
        /// Decodes a chunk, keeping a trailing partial character for the next chunk.
        /// </summary>
        private static string DecodeChunk(Decoder cDec, byte[] bytes, int count)
        {
            char[] chars = new char[cDec.GetCharCount(bytes, 0, count)];
            cDec.GetChars(bytes, 0, count, chars, 0);
            return new string(chars);
        }

        /// <summary>
        /// 不正要求が来たらその応答を返す処理
        /// </summary>
        bool BadRequestSend()
        {
            bool result = true;

            // Environment.NewLine is CRLF on Windows, so this is a status line and the blank line,
            // with no headers or body.
            string strBuf = "HTTP/1.1 400 Bad Request" + Environment.NewLine + Environment.NewLine;
            int intBufSize = Encoding.UTF8.GetByteCount(strBuf);
            byte[] byteBuf = new byte[intBufSize];

            try
            {
                // 送信先Streamを取得
                NetworkStream cNetStream = _clsRecvTC.GetStream();

                // 応答メッセージ文字列を送信用バッファに変換
                byteBuf = Encoding.GetEncoding(_cEncodeUTF8).GetBytes(strBuf);

                // 送信
                cNetStream.Write(byteBuf, 0, intBufSize);
            }
            catch (ObjectDisposedException)
            {
                result = false;
            }
            catch (InvalidOperationException)
            {
                result = false;
            }
            catch (System.Exception)
            {
                result = false;
            }
            return (result);
        }
    }
}
