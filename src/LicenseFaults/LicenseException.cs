namespace LicenseFaults {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// ライセンス処理で使用する例外
    /// </summary>
    internal class LicenseException : Exception {
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public LicenseException() {
        }

        /// <summary>
        /// メッセージ付きのコンストラクタ
        /// </summary>
        /// <param name="message"></param>
        public LicenseException(string message) : base(message) {
        }

        /// <summary>
        /// インナー例外付きのコンストラクタ
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public LicenseException(string message, Exception inner) : base(message, inner) {
        }

        /// <summary>
        /// シリアライズされた情報からインスタンスを生成するコンストラクタ。
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected LicenseException(
              SerializationInfo info,
              StreamingContext context) : base(info, context) { }
    }
}
