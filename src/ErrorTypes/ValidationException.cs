namespace ErrorTypes {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// 検証処理で使用する例外
    /// </summary>
    internal class ValidationException : Exception {
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ValidationException() {
        }

        /// <summary>
        /// メッセージ付きのコンストラクタ
        /// </summary>
        /// <param name="message"></param>
        public ValidationException(string message) : base(message) {
        }

        /// <summary>
        /// インナー例外付きのコンストラクタ
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public ValidationException(string message, Exception inner) : base(message, inner) {
        }

        /// <summary>
        /// シリアライズされた情報からインスタンスを生成するコンストラクタ。
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ValidationException(
              SerializationInfo info,
              StreamingContext context) : base(info, context) { }
    }
}
