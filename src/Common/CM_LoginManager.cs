/*
 * Holds the outcome of a login checked against the servlet: the user ID and password used and
 * whether the server accepted them. Login resets state through Clear, calls NT_Servlet.Login, and
 * separates a request that failed from a login the server rejected.
 */
using VeldeRel.Network;
using VeldeRel.Properties;

namespace VeldeRel.Common {
    /// <summary>
    /// ログオン管理関数クラス
    /// </summary>
    public class CM_LoginManager {
        private bool inValidLogin = false;
        /// <summary>
        /// Clear sets this to true and Login does not change it.
        /// </summary>
        private bool inValidPassword = false;
        private CM_LoginFile inLoginFile = null;
        public string UserId {
            get { return inUserId; }
        }
        public string Password {
            get { return inPassword; }
            set { inPassword = value; }
        }
        public bool ValidLogin {
            get { return inValidLogin; }
        }
        public bool ValidPassword {
            get { return inValidPassword; }
        }
        public CM_LoginFile LoginFile {
            get { return inLoginFile; }
            set { inLoginFile = value; }
        }

        private string inUserId = "";
        private string inPassword = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CM_LoginManager() {
            Clear();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Clear() {
            inUserId = string.Empty;
            inPassword = string.Empty;
            inValidLogin = false;
            inValidPassword = true;
        }

        /// <summary>
        /// ログイン結果
        /// </summary>
        /// <param name="userid">ユーザーID</param>
        /// <param name="password">パスワード</param>
        /// <returns>ログイン結果</returns>
        public bool Login(string userid, string password) {
            // Clearing first means a previous successful login does not survive a new attempt.
            Clear();

            NT_Servlet oServlet = new NT_Servlet();
            ServletResponse oValue = oServlet.Login(userid, password);
            // When the request itself did not succeed, false is returned with the user ID and
            // password left empty.
            if(oValue.StatusCode != ServletStatusCode.Success) {
                Program.Log.LG_Log("Login() NOTOK" + userid);
                return false;
            }

            // The credentials are stored before the result is checked, so they are kept even when
            // the server rejects them below.
            inUserId = userid;
            inPassword = password;
            if(oValue.GetResponse(ServletNode.sResult).Equals(ServletResult.sSuccess)) {
                Program.Log.LG_Log("Login() OK" + userid);
                Program.Log.LG_Log("Login() sHospCd=" + oValue.GetResponse(ServletNode.sHospCd));
                Program.Log.LG_Log("Login() sHospCd2=" + oValue.GetResponse(ServletNode.sHospCd2));
                inValidLogin = true;
            }
            else {
                Program.Log.LG_Log("Login() NOTOK" + userid);
                inValidLogin = false;
            }

            // true means only that the server answered; ValidLogin tells whether the login was
            // accepted.
            return true;
        }


    }
}
