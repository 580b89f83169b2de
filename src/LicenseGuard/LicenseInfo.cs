/*
 * Wraps a licensing library's SecureLicense together with a declared LicenseType and exposes
 * trial, expiry, activation and run-limit state through the ILicenseInfo and IDeviceIdentity
 * interfaces. The constructor stores the license and sets the expiry date from the library's time
 * monitor, but only for trial licenses. It then reads run limits from the license's Values
 * dictionary. Activation, last error and expiry are plain fields that callers update through the
 * setters, and IsExpired and TimeRemaining read whatever was last set. A null license is
 * tolerated: most queries return false, and Serial falls back to a stored pre-serial.
 */
namespace LicenseGuard {
    using System;
    using System.Linq;
    using AlraNor.Common.Utils;
    using AlraNor.Licensing;

    /// <summary>
    /// 許諾情報をラップするクラス
    /// </summary>
    internal class LicenseInfo : LicenseStatus.ILicenseInfo, Identity.IDeviceIdentity {
        private readonly DeployLX.Licensing.v5.SecureLicense license;

        private readonly LicenseType internalType;

        /// <summary>
        /// Serial returns this only while license is null. It starts empty, so Serial never yields
        /// null in that case.
        /// </summary>
        private string preSerial;

        /// <summary>
        /// Stays at default(DateTime) unless set, so TimeRemaining returns zero for a non-trial
        /// license until a caller sets it.
        /// </summary>
        private DateTime expiryDate;

        private bool activated;

        private DeployLX.Licensing.v5.NoLicenseException lastError;

        private decimal maxExecuteCount;

        private int executableDaysLimit;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="license">ライセンス</param>
        /// <param name="internalType">ライセンスのタイプ</param>
        public LicenseInfo(DeployLX.Licensing.v5.SecureLicense license, LicenseType internalType) {
            this.preSerial = string.Empty;
            this.license = license;
            this.internalType = internalType;

            // IsTrial reads license and internalType, so both must be assigned before this check.
            // For example, if the monitor reports 5 days remaining, expiry becomes five days after
            // construction.
            if (this.IsTrial) {
                var timeMonitor = license.GetTimeMonitor();
                this.SetExpiryDate(DateTime.Now + timeMonitor.TimeRemaining);
            }

            // Runs last and leaves both limits at zero when a Values key is missing or a value
            // fails to parse.
            this.LicenseCheckHook();
        }

        /// <summary>
        /// ライセンスのタイプ
        /// </summary>
        public LicenseType Kind() {
            return this.internalType;
        }

        /// <summary>
        /// ライセンスのサブタイプ
        /// </summary>
        public LicenseSubType LicenseSubType {
            get {
                return GetLicenseSubType(this.Serial);
            }
        }

        /// <summary>
        /// ライセンスを取得する
        /// </summary>
        public DeployLX.Licensing.v5.SecureLicense License {
            get {
                return this.license;
            }
        }

        /// <summary>
        /// 試用版ではない有効なライセンスかを取得する
        /// </summary>
        public bool IsValid() => this.license != null && !this.license.IsTrial;

        /// <summary>
        /// ライセンスの試使用かを取得する
        /// </summary>
        public bool IsTrial {
            get {
                // A license counts as trial when the serial starts with "ZKNT" (invariant-culture
                // comparison) or the declared type is Trial. A null license or null serial is
                // never trial.
                return
                    this.license != null &&
                    this.license.SerialNumber != null &&
                    (this.license.SerialNumber.StartsWith("ZKNT", StringComparison.InvariantCulture) ||
                    this.internalType == LicenseType.Trial);
            }
        }

        /// <summary>
        /// ライセンスの期限切れかを取得する
        /// </summary>
        public bool IsExpired() {
            // With no stored error the result is false. Otherwise it is true when the message
            // contains the expiry text or any code returned by Utils.GetErrorCodes equals
            // "-3000904".
            var result = this.LastError() != null ? this.LastError().Message.Contains("License has expired") ||
            Utils.GetErrorCodes(this.LastError()).Any(x => x.Equals("-3000904")) : false;

            // Also requires the library's own IsTrial flag, so a non-trial license is never
            // reported as expired.
            return this.license != null && this.license.IsTrial && result;
        }

        /// <summary>
        /// ライセンスキーを取得する
        /// </summary>
        public string Serial {
            get {
                if (this.license != null) {
                    return this.license.SerialNumber;
                } else {
                    return this.preSerial;
                }
            }

            // The setter always writes preSerial, but the getter ignores it while a license is
            // present.
            set => this.preSerial = value;
        }

        /// <summary>
        /// 残り期間を取得する
        /// </summary>
        public TimeSpan TimeRemaining() {
            var now = DateTime.Now;
            // Clamps the result so callers never receive a negative span.
            if (this.ExpiryDate() <= now) {
                return TimeSpan.Zero;
            }

            return this.ExpiryDate() - now;
        }

        /// <summary>
        /// 有効期限を取得する
        /// </summary>
        public DateTime ExpiryDate() => this.expiryDate;

        /// <summary>
        /// 有効期限を設定する
        /// </summary>
        public void SetExpiryDate(DateTime value) => this.expiryDate = value;

        /// <summary>
        /// 試用版ではない有効なライセンスで、残り期間が３日未満か取得する
        /// </summary>
        public bool IsRegistered() => this.IsValid() && !this.IsTrial && this.TimeRemaining() < TimeSpan.FromDays(3);

        /// <summary>
        /// アクティベート済みかを取得する
        /// </summary>
        public bool IsActivated() => this.activated;

        /// <summary>
        /// アクティベート済みかを設定する
        /// </summary>
        public void SetActivated(bool value) => this.activated = value;

        /// <summary>
        /// ライセンス例外を取得する
        /// </summary>
        public DeployLX.Licensing.v5.NoLicenseException LastError() => this.lastError;

        /// <summary>
        /// ライセンス例外を設定する
        /// </summary>
        public void SetLastError(DeployLX.Licensing.v5.NoLicenseException value) => this.lastError = value;

        /// <summary>
        /// ライセンスで許可されている最大起動数を取得する
        /// </summary>
        public decimal Balance() => this.maxExecuteCount;

        /// <summary>
        /// Only LicenseCheckHook calls this, so Balance stays zero unless the license carries both
        /// limit values.
        /// </summary>
        private void SetBalance(decimal value) => this.maxExecuteCount = value;

        /// <summary>
        /// ライセンスで許可されている最大起動日数を取得する
        /// </summary>
        public int ExecutableDaysLimit() => this.executableDaysLimit;

        private void SetExecutableDaysLimit(int value) => this.executableDaysLimit = value;

        /// <summary>
        /// ライセンスのサブタイプを取得する
        /// </summary>
        /// <param name="serial">シリアルキー</param>
        /// <returns>サブタイプ</returns>
        private static LicenseSubType GetLicenseSubType(string serial) {
            // The subtype is decided by the third character, so null, blank or strings shorter
            // than 3 characters return None.
            if (string.IsNullOrWhiteSpace(serial) || serial.Length < 3) {
                return LicenseSubType.None;
            }

            // For example, a third character of 'L' gives LongTerm, while 'S' and 'P' both give
            // ShortTerm. Lowercase letters fall through to None.
            switch (serial[2]) {
                case 'S':
                    return LicenseSubType.ShortTerm;
                case 'P':
                    return LicenseSubType.ShortTerm;
                case 'L':
                    return LicenseSubType.LongTerm;
                case 'T':
                    return LicenseSubType.Trial;
                default:
                    return LicenseSubType.None;
            }
        }

        /// <summary>
        /// ライセンスの値から実行制限を読み込みます
        /// </summary>
        void LicenseCheckHook() {
            // Both keys must exist. If only one is present, neither limit is read.
            if (this.license != null && this.license.Values.ContainsKey(VariableType.ExecutableCountCount.ToString()) && this.license.Values.ContainsKey(VariableType.ExecutableDaysCount.ToString())) {
                var maxExecutedCount = this.license.Values[VariableType.ExecutableCountCount.ToString()];
                var executableLimit = this.license.Values[VariableType.ExecutableDaysCount.ToString()];

                var x = 0;
                // "UNLIMITED" is compared case-sensitively and maps to int.MaxValue. A value that
                // is neither that text nor a parseable integer leaves the field unchanged.
                if (maxExecutedCount.Equals("UNLIMITED")) {
                    this.SetExecutableDaysLimit(int.MaxValue);
                } else if (int.TryParse(maxExecutedCount, out x)) {
                    this.SetExecutableDaysLimit(x);
                }

                // The value read from the ExecutableDaysCount key is stored through SetBalance, so
                // Balance returns it. It follows the same rules as above, with decimal.MaxValue
                // for UNLIMITED.
                var y = new decimal(0);
                if (executableLimit.Equals("UNLIMITED")) {
                    this.SetBalance(decimal.MaxValue);
                } else if (decimal.TryParse(executableLimit, out y)) {
                    this.SetBalance(y);
                }
            }
        }
    }
}
