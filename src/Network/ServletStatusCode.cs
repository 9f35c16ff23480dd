namespace VeldeRel.Network {
    /// <summary>
    /// Status応答値
    /// </summary>
    public enum ServletStatusCode {
        /// <summary>
        /// 成功(LSServlet自体の結果判定は別途)
        /// </summary>
        Success,

        /// <summary>
        /// 接続エラー
        /// </summary>
        ConnectError,
    }
}
