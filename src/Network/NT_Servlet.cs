/*
 * Posts a user id and password as form fields to an HTTP address taken from Settings, and wraps
 * the XML reply together with a status code. Login builds the address, sends the request and
 * parses the answer. ServletResponse then holds that document read-only. Callers pick values out
 * of it by element name through GetResponse, with ServletNode supplying the names and
 * ServletResult the success value.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Xml;
using VeldeRel.Common;
using VeldeRel.Properties;

namespace VeldeRel.Network {
    /// <summary>
    /// ログインサーブレット通信
    /// </summary>
    public class NT_Servlet {
        /// <summary>
        /// ログイン要求 (userid, password を WebUrl + WebCmd に POST)
        /// </summary>
        /// <param name="userid">ユーザーID</param>
        /// <param name="password">パスワード</param>
        /// <returns>応答</returns>
        public ServletResponse Login(string userid, string password) {
            string sUrl = "http://" + Settings.Default.WebUrl.TrimEnd('/') + "/" + Settings.Default.WebCmd;
            XmlDocument oXml = new XmlDocument();
            try {
                using(WebClient oClient = new WebClient()) {
                    NameValueCollection oValues = new NameValueCollection();
                    oValues.Add("userid", userid);
                    oValues.Add("password", password);
                    // UploadValues sends the pair form-encoded by POST; a refused connection, an
                    // HTTP error status or a reply that does not parse as XML all throw and land
                    // in the catch.
                    oXml.Load(new MemoryStream(oClient.UploadValues(sUrl, oValues)));
                }
            } catch(Exception ex) {
                Program.Log.LG_WriteLine(LogLevel.Error, LogId.Servlet, sUrl + " ; " + ex.Message);
                // On failure the caller gets ConnectError with the same document object; the log
                // line is the URL, " ; " and the exception message, as LoginTests checks for an
                // unreachable port.
                return new ServletResponse(ServletStatusCode.ConnectError, oXml);
            }
            return new ServletResponse(ServletStatusCode.Success, oXml);
        }
    }

    /// <summary>
    /// サーブレット応答
    /// </summary>
    public class ServletResponse {
        private readonly ServletStatusCode inStatusCode;
        private readonly XmlDocument inXml;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="statusCode">Status応答値</param>
        /// <param name="oXml">応答XML</param>
        public ServletResponse(ServletStatusCode statusCode, XmlDocument oXml) {
            inStatusCode = statusCode;
            inXml = oXml;
        }

        public ServletStatusCode StatusCode {
            get { return inStatusCode; }
        }

        /// <summary>
        /// 応答ノードの値取得
        /// </summary>
        /// <param name="sNode">ノード名</param>
        /// <returns>値 (ノードが無ければ空文字)</returns>
        public string GetResponse(string sNode) {
            XmlNodeList oNodes = inXml.GetElementsByTagName(sNode);
            // GetElementsByTagName searches the whole document, so only the first element with
            // that name counts; with no match the result is an empty string.
            return oNodes.Count > 0 ? oNodes[0].InnerText : string.Empty;
        }
    }

    /// <summary>
    /// 応答ノード名
    /// </summary>
    public class ServletNode {
        public static readonly string sResult = "Result";
        public static readonly string sHospCd = "HospCd";
        public static readonly string sHospCd2 = "HospCd2";
    }

    /// <summary>
    /// 応答結果値
    /// </summary>
    public class ServletResult {
        public static readonly string sSuccess = "Success";
    }
}
