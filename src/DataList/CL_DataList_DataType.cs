namespace VeldeRel.DataList {

    /// <summary>
    /// ファイル出力種別
    /// </summary>
    public enum FileType {
        /// <summary>
        /// レセ電
        /// </summary>
        Rezept = 0,
    }

    /// <summary>
    /// データ種別
    /// </summary>
    public enum RecvFileType {
        /// <summary>
        /// 結果
        /// </summary>
        Result = 0,

        /// <summary>
        /// 帳票
        /// </summary>
        Report = 1,

        /// <summary>
        /// データ
        /// </summary>
        Data = 2,

        /// <summary>
        /// 付箋
        /// </summary>
        Fusen = 3,
    }
}
