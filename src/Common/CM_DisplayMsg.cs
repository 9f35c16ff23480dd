using System;
using System.Collections.Generic;
using System.Media;
using System.Windows.Forms;
using VeldeRel.Properties;

namespace VeldeRel.Common {

    /// <summary>
    /// 画面出力メッセージクラス
    /// </summary>
    public class CM_DisplayMsg {

        /// <summary>
        /// 内部メッセージテーブル取得
        /// </summary>
        private Dictionary<CM_DspMsgId, String> CM_GetDspMsgTable() {
            return new Dictionary<CM_DspMsgId, String>() {
                {CM_DspMsgId.WMSG001, "(W) ユーザーIDが未入力です。"},
                {CM_DspMsgId.WMSG002, "(W) パスワードが未入力です。"},
                {CM_DspMsgId.WMSG003, "(W) ORCA接続情報が未入力です。\n確認してください。"},
                {CM_DspMsgId.WMSG004, "(W) ユーザーIDまたはパスワード情報が未入力です。\n確認してください。"},
                {CM_DspMsgId.WMSG005, "(W) ユーザーの病院コードがありません。\n確認してください。"},
                {CM_DspMsgId.WMSG011, "(W) レセ電データがありません。\n条件を確認してください。"},
                {CM_DspMsgId.WMSG012, "(W) 設定条件のデータがありません。"},
                {CM_DspMsgId.WMSG013, "(W) 登録された病院データがありません。"},
                {CM_DspMsgId.WMSG014, "(W) ユーザーIDまたはパスワードに誤りがあります。\n再度確認してください。"},
                {CM_DspMsgId.WMSG015, "(W) 設定情報が未入力です。確認してください。"},
                {CM_DspMsgId.WMSG016, "(W) 旧バージョンです。\nダウンロードボタンを押して\n最新バージョンに再インストールしてください。"},
                {CM_DspMsgId.WMSG017, "(W) インストールするファイルがありません。\nまずダウンロードボタンを押してください。"},
                {CM_DspMsgId.EMSG001, "(E) サーバーにデータ送信できませんでした。\nサポートセンターに連絡してください。"},
                {CM_DspMsgId.EMSG002, "(E) サーバーに接続できません。\n3分後に再度お試しください。\n同じエラーが発生した場合にはサポートセンターに連絡してください。"},
                {CM_DspMsgId.EMSG003, "(E) ORCAサーバーに接続できません。\n環境設定を確認してください。"},
                {CM_DspMsgId.EMSG004, "(E) ログインが接続できません。\n環境設定を確認してください。"},
                {CM_DspMsgId.EMSG005, "(E) 送信が失敗しました。\n3分後に再度お試しください。\n同じエラーが発生した場合にはサポートセンターに連絡してください。"},
                {CM_DspMsgId.EMSG006, "(E) ダウンロードに失敗しました。 \nHDD SPACEをご確認ください。"},
                {CM_DspMsgId.EMSG007, "(E) サーバーに接続できません。\n3分後に再度お試しください。\n同じエラーが発生した場合にはサポートセンターに連絡してください。"},
                {CM_DspMsgId.EMSG008, "(E) インストールに失敗しました。 \nサポートセンターに連絡してください。"},
                {CM_DspMsgId.EMSG009, "(E) ファイル圧縮に失敗しました。 \nサポートセンターに連絡してください。"},
                {CM_DspMsgId.EMSG010, "(E) サーバーに接続できません。 \nC:\\VeldeRel\\cl_env.iniファイルを開いてWebUrlを確認してください。"},
                {CM_DspMsgId.EMSG999, "(E) エラーが発生しました。 \nサポートセンターに連絡してください。"},
                {CM_DspMsgId.IMSG000, "------------------------ start ----------------------------"},
                {CM_DspMsgId.IMSG001, "(I) 設定が変更されました。\nプログラムを再実行してください。"},
                {CM_DspMsgId.IMSG002, "(I) 認証が完了しました。"},
                {CM_DspMsgId.IMSG003, "(I) ORCA接続が完了しました。"},
                {CM_DspMsgId.IMSG004, "(I) TCP接続が完了しました。"},
                {CM_DspMsgId.IMSG005, "(I) 送信が完了しました。\nレゼプト取込中です。\n2分〜7分後にサーバーで点検進行ください。"},
                {CM_DspMsgId.IMSG006, "(I) 条件を確認してください。"},
                {CM_DspMsgId.IMSG007, "(I) 環境情報を保存しました。"},
                {CM_DspMsgId.IMSG011, "(I) レセ電データを作成します。"},
                {CM_DspMsgId.IMSG012, "(I) レセ電データ作成に成功しました。"},
                {CM_DspMsgId.IMSG014, "(I) サーバーにレセ電データを送信します。"},
                {CM_DspMsgId.IMSG015, "(I) ダウンロードが成功しました。 \n'プログラムRe-Install'ボタンを押して再インストールしてください。"},
                {CM_DspMsgId.IMSG016, "(I) インストールが完了しました。 \nプログラムを実行してください。"},
                {CM_DspMsgId.IMSG017, "(I) 送信が完了しました。\nレゼプト取込と点検中です。\n2分〜7分後にサーバーで確認してください。"},
                {CM_DspMsgId.QMSG001, "(Q) 設定が変更されました。設定保存しますか？"},
                {CM_DspMsgId.QMSG002, "(Q) 新しいプログラムをダウンロードしますか？"},
                {CM_DspMsgId.QMSG003, "(Q) 既存のプログラムを削除し、新しいプログラムをインストールします。\nインストールしますか？"},
            };
        }

        /// <summary>
        /// メッセージテーブル
        /// </summary>
        private readonly Dictionary<CM_DspMsgId, String> inDspMsgTbl = new Dictionary<CM_DspMsgId, String>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CM_DisplayMsg() {
            inDspMsgTbl = CM_GetDspMsgTable();
        }

        /// <summary>
        /// 画面表示メッセージ取得
        /// </summary>
        /// <param name="id">メッセージId</param>
        /// <param name="args">可変個引数</param>
        /// <returns>画面表示メッセージ</returns>
        public String CM_GetDspMsg(CM_DspMsgId id, params String[] args) {
            String sResult = "";
            if(inDspMsgTbl.ContainsKey(id)) {
                try {
                    sResult = String.Format(inDspMsgTbl[id], args);
                } catch(Exception ex) {
                    Program.Log.Assert(ex.Message);
                    sResult = inDspMsgTbl[id];
                }
            } else {
                Program.Log.Assert("メッセージを取得できません");
            }
            return sResult;
        }

        /// <summary>
        /// 表示
        /// </summary>
        /// <param name="id">メッセージId</param>
        /// <param name="args">可変個引数</param>
        /// <returns>結果 [ MessageBox.Show() 戻り値]</returns>
        public DialogResult CM_Show(CM_DspMsgId id, params String[] args) {
            String sMessage = CM_GetDspMsg(id, args);
            String sTitle = "";
            MessageBoxButtons oBoxButtons = MessageBoxButtons.OK;
            MessageBoxIcon oBoxIcon = MessageBoxIcon.Information;
            MessageBoxDefaultButton oBoxDefButton = MessageBoxDefaultButton.Button1;
            String sLevel = id.ToString().Substring(0, 1);
            if(sLevel.Equals("E")) {
                sTitle = "< エラー >";
                oBoxButtons = MessageBoxButtons.OK;
                oBoxIcon = MessageBoxIcon.Error;
                Program.Log.LG_WriteLine(LogLevel.Error, LogId.Message, sMessage);
            } else if(sLevel.Equals("W")) {
                sTitle = "< 警告 >";
                oBoxButtons = MessageBoxButtons.OK;
                oBoxIcon = MessageBoxIcon.Warning;
                Program.Log.LG_WriteLine(LogLevel.Warning, LogId.Message, sMessage);
            } else if(sLevel.Equals("Q")) {
                sTitle = "< 確認 >";
                oBoxButtons = MessageBoxButtons.YesNo;
                oBoxIcon = MessageBoxIcon.Question;
                oBoxDefButton = MessageBoxDefaultButton.Button2;
                Program.Log.LG_WriteLine(LogLevel.Information, LogId.Message, sMessage);
            } else if(sLevel.Equals("I")) {
                sTitle = "< 情報 >";
                oBoxButtons = MessageBoxButtons.OK;
                oBoxIcon = MessageBoxIcon.Information;
                Program.Log.LG_WriteLine(LogLevel.Information, LogId.Message, sMessage);
            } else {
                Program.Log.Assert("メッセージレベルを特定できません");
            }
            DialogResult oDResult = MessageBox.Show(sMessage, sTitle, oBoxButtons, oBoxIcon, oBoxDefButton);
            return oDResult;
        }
        /// <summary>
        /// 表示(効果音対応)
        /// </summary>
        /// <param name="id">メッセージId</param>
        /// <param name="soundplay">効果音判定 [True: 事前再生/False: 無し]</param>
        /// <param name="args">可変個引数</param>
        /// <returns>結果 [ MessageBox.Show() 戻り値]</returns>
        public DialogResult CM_Show(CM_DspMsgId id, bool soundplay, params String[] args) {
            if(!soundplay) {
                return CM_Show(id, args);
            }

            using(SoundPlayer oSPlayer = new SoundPlayer()) {

                if(System.IO.File.Exists(Settings.Default.CompleteWavPath) == false) {
                    return CM_Show(id, args);
                }

                try {
                    oSPlayer.SoundLocation = Settings.Default.CompleteWavPath;
                    oSPlayer.Play();
                } catch(Exception ex) {
                    Program.Log.LG_WriteLine(LogLevel.Warning, ex.Message);
                }

                DialogResult oDResult = CM_Show(id, args);

                oSPlayer.Stop();

                return oDResult;
            }
        }
    }

    /// <summary>
    /// メッセージID
    /// </summary>
    public enum CM_DspMsgId {
        /// <summary>
        /// (W) ユーザー未入力
        /// </summary>
        WMSG001,

        /// <summary>
        /// (W) パスワード未入力
        /// </summary>
        WMSG002,

        /// <summary>
        /// (W) ORCA接続情報未入力
        /// </summary>
        WMSG003,

        /// <summary>
        /// (W) ユーザーまたはパスワード未入力
        /// </summary>
        WMSG004,

        /// <summary>
        /// (W) ユーザーの病院コードがありません。
        /// </summary>
        WMSG005,

        /// <summary>
        /// (W) レセ電データがありません。
        /// </summary>
        WMSG011,

        /// <summary>
        /// (W) 設定条件のデータがありません。
        /// </summary>
        WMSG012,

        /// <summary>
        /// (W) 登録された病院データがありません。
        /// </summary>
        WMSG013,

        /// <summary>
        /// (W) ユーザーまたはパスワードに誤りあり
        /// </summary>
        WMSG014,

        /// <summary>
        /// (W) 設定情報が未入力です
        /// </summary>
        WMSG015,

        /// <summary>
        /// (W) 旧バージョン
        /// </summary>
        WMSG016,

        /// <summary>
        /// (W) インストールファイルがない
        /// </summary>
        WMSG017,

        /// <summary>
        /// (E) サーバーへのデータ送信失敗
        /// </summary>
        EMSG001,

        /// <summary>
        /// (E) LSServlet 例外発生
        /// </summary>
        EMSG002,

        /// <summary>
        /// (E) ORCA接続失敗
        /// </summary>
        EMSG003,

        /// <summary>
        /// (E) LSServlet ログイン失敗
        /// </summary>
        EMSG004,

        /// <summary>
        /// (E) LSServlet 送信失敗
        /// </summary>
        EMSG005,

        /// <summary>
        /// (E) LSServlet ダウンロード失敗
        /// </summary>
        EMSG006,

        /// <summary>
        /// (E) LSServlet 待機中
        /// </summary>
        EMSG007,

        /// <summary>
        /// (E) インストール失敗
        /// </summary>
        EMSG008,

        /// <summary>
        /// (E) ファイル圧縮失敗
        /// </summary>
        EMSG009,

        /// <summary>
        /// (E) サーバー接続失敗(WebUrl確認)
        /// </summary>
        EMSG010,

        /// <summary>
        /// (E) 不明な例外が発生
        /// </summary>
        EMSG999,

        /// <summary>
        /// (I) 処理開始
        /// </summary>
        IMSG000,

        /// <summary>
        /// (I) 設定が変更されたので再読込みして下さい。
        /// </summary>
        IMSG001,

        /// <summary>
        /// (I) 認証が完了しました。
        /// </summary>
        IMSG002,

        /// <summary>
        /// (I) ORCA接続が完了しました。
        /// </summary>
        IMSG003,

        /// <summary>
        /// (I) TCP接続が完了しました。
        /// </summary>
        IMSG004,

        /// <summary>
        /// (I) 送信が完了しました。
        /// </summary>
        IMSG005,

        /// <summary>
        /// (I) 条件を確認してください。
        /// </summary>
        IMSG006,

        /// <summary>
        /// (I) 環境情報を保存しました。
        /// </summary>
        IMSG007,

        /// <summary>
        /// (I) レセ電データを作成します。
        /// </summary>
        IMSG011,

        /// <summary>
        /// (I) レセ電データ作成に成功しました。
        /// </summary>
        IMSG012,

        /// <summary>
        /// (I) サーバにレセ電データを送信します。
        /// </summary>
        IMSG014,

        /// <summary>
        /// (I) ダウンロードが成功しました。
        /// </summary>
        IMSG015,

        /// <summary>
        /// (I) 再インストール成功
        /// </summary>
        IMSG016,

        /// <summary>
        /// (I) 送信完了(取込・点検中)
        /// </summary>
        IMSG017,

        /// <summary>
        /// (Q) 設定が変更されました。設定保存しますか？
        /// </summary>
        QMSG001,

        /// <summary>
        /// (Q) 新しいプログラムをダウンロードしますか？
        /// </summary>
        QMSG002,

        /// <summary>
        /// (Q) 新しいプログラムをインストールしますか？
        /// </summary>
        QMSG003,
    }
}
