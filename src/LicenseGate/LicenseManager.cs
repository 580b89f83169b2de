/*
 * Keeps an in-memory list of license records and answers license queries from it. RefreshLicenses
 * rebuilds the list by validating one license per type, Trial then Normal, through validators
 * resolved from the service locator by the type's name. ActivateSerial validates a new serial and
 * replaces the record of that serial's type. Both paths then ask a licensing server for expiry
 * dates, sending RSA-encrypted serials. GetLicenses throws until RefreshLicenses has set isLoaded,
 * and several queries report false before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using DeployLX.Licensing.v5;
using HandHistories.Objects.Hand;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using AlraNor.Common;
using AlraNor.Common.Exceptions;
using AlraNor.Common.Log;
using AlraNor.Common.Resources;
using AlraNor.Common.Security;
using AlraNor.Common.Utils;
using AlraNor.Licensing;
using LicenseStatus;
using LicenseGuard;
using LicenseValidation;
using Licensing2;
using LicenseType = AlraNor.Licensing.LicenseType;

namespace LicenseGate
{
    internal class LicenseManager : ILicenseManager
    {
        /// <summary>
        /// Rebuilt by RefreshLicenses and edited in place by ActivateSerial; GetLicenses hands out
        /// this same instance, so callers see later changes.
        /// </summary>
        private readonly List<ILicenseInfo> licenses;

        /// <summary>
        /// Set only at the end of RefreshLicenses, never cleared; GetLicenses and most queries
        /// check it.
        /// </summary>
        private bool isLoaded;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseManager()
        {
            this.licenses = new List<ILicenseInfo>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RefreshLicenses()
        {
            // Clearing first means the list reflects only this refresh, including records added
            // earlier by ActivateSerial.
            this.licenses.Clear();
            var array = new[]
            {
                LicenseType.Trial,
                LicenseType.Normal
            };
            foreach (var licenseType in array)
            {
                SecureLicense secureLicense = null;
                NoLicenseException ex = null;
                var flag = false;
                var serial = string.Empty;
                // The validator is looked up by the enum name, so each license type needs its own
                // named registration.
                var licenseValidator = ServiceLocator.Current.GetInstance<ILicenseValidator>(licenseType.ToString());
                LicenseInfo licenseInfo;
                try
                {
                    var licenseValidationRequestInfo = new LicenseValidationRequestInfo { DontShowForms = true };
                    secureLicense = licenseValidator.Validate(licenseValidationRequestInfo);
                    if (secureLicense.IsTrial == false)
                    {
                        LogProvider.Log.Info("License serial " + secureLicense.SerialNumber.Substring(0, 3) + "**** is valid.");
                    }
                }
                catch (NoLicenseException ex2)
                {
                    ex = ex2;
                    // An error payload carrying errorCode user_activation_needed marks this record
                    // as awaiting activation, keeping the external serial reported by the server
                    // so it can be shown on the record.
                    var dictionary = this.ParseErrorData(ex2);
                    if (dictionary != null && dictionary.ContainsKey("errorCode") &&
                        dictionary["errorCode"].Equals("user_activation_needed"))
                    {
                        flag = true;
                        serial = dictionary["externalSerialNumber"];
                    }
                }
                catch (Exception ex3)
                {
                    // Any other failure is only logged; the record is still built below with
                    // whatever secureLicense holds, null if Validate never returned.
                    LogProvider.Log.Error(this, "LDE_System_checkLicenseAvailability", ex3);
                }

                // A trial result is stored and validation is repeated with trials disabled, so a
                // non-trial license replaces it when one exists. If that second call throws
                // NoLicenseException, secureLicense keeps the trial and the error is recorded;
                // other exceptions from it leave the method.
                if (secureLicense != null && secureLicense.IsTrial)
                {
                    licenseValidator.Store(secureLicense);
                    var licenseValidationRequestInfo2 = new LicenseValidationRequestInfo
                    {
                        DontShowForms = true,
                        DisableTrials = true
                    };
                    try
                    {
                        secureLicense = licenseValidator.Validate(licenseValidationRequestInfo2);
                    }
                    catch (NoLicenseException ex4)
                    {
                        ex = ex4;
                    }
                }

                var representation = new LicenseInfo(secureLicense, licenseType);
                representation.SetLastError(ex);
                licenseInfo = representation;
                // Only an activation-pending result with no license object is flagged as activated
                // and given the server's serial.
                if (flag && secureLicense == null)
                {
                    licenseInfo.SetActivated(true);
                    licenseInfo.Serial = serial;
                }

                // A trial record is skipped when the list already holds a trial record. Example:
                // the Trial pass adds a trial record, so a trial result from the Normal pass is
                // dropped; with an empty list All is true and the record is added.
                if (licenseInfo.IsTrial)
                {
                    if (!this.licenses.All(x => x.IsTrial == false))
                    {
                        continue;
                    }
                }

                this.licenses.Add(licenseInfo);
            }

            this.isLoaded = true;
            // Expiry dates are requested for the whole list only after every type has been
            // processed.
            this.UpdateExpiryDates(this.licenses);
            return this.licenses.Any(x => x.IsValid());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ActivateSerial(string serial, string licenseEmail)
        {
            if (string.IsNullOrWhiteSpace(serial))
            {
                throw new PCCInternalException(new NonLocalizableString("Failed to add new license"));
            }

            // Ordinal prefix matching decides the type; an unknown prefix is rejected like a blank
            // serial.
            var requestedType = this.ParseLicenseType(serial);
            if (!requestedType.HasValue)
            {
                throw new PCCInternalException(new NonLocalizableString("Failed to add new license"));
            }

            var serviceLocator = ServiceLocator.Current;
            var licenseType = requestedType.Value;
            var licenseValidator = serviceLocator.GetInstance<ILicenseValidator>(licenseType.ToString());
            // At most one record per type is kept: the first existing record of the requested kind
            // is stored back to its validator and removed, and the finally block adds the
            // replacement.
            var existingLicense = this.licenses.FirstOrDefault(x => x.Kind() == requestedType);
            var secureLicense = existingLicense?.License;
            if (secureLicense != null)
            {
                licenseValidator.Store(secureLicense);
            }

            if (existingLicense != null)
            {
                this.licenses.Remove(existingLicense);
            }

            // The request carries the new serial, disables trials and the cache, and sends the
            // email to the server as the mail property.
            var requestInfo = new LicenseValidationRequestInfo
            {
                DontShowForms = true,
                SerialNumbers = new[] { serial },
                SaveExternalSerials = true,
                DisableTrials = true,
                DisableCache = true,
                ShouldGetNewSerialNumber = true
            };
            requestInfo.AdditionalServerProperties.Add("mail", licenseEmail);
            var flag = false;
            try
            {
                secureLicense = licenseValidator.Validate(requestInfo);
                // A null or trial result counts as failure, because a serial that only yields a
                // trial did not add a license.
                if (secureLicense == null || secureLicense.IsTrial)
                {
                    throw new LicenseFaults.LicenseException("Failed to add new license");
                }

                // An activation-type license that is not yet activated is rejected. The catch
                // below rethrows it unchanged; it cannot derive from NoLicenseException, since C#
                // forbids catching a subtype after its base.
                if (secureLicense.IsActivation && !secureLicense.IsActivated)
                {
                    throw new XKsmFdNTMp2aiZBUJdO.LicenseRequiredException();
                }

                LogProvider.Log.Info("License serial " + secureLicense.SerialNumber.Substring(0, 4));
                return true;
            }
            catch (NoLicenseException ex)
            {
                // Exceptions thrown from this catch block are not caught by the sibling catches,
                // so they leave the method after the finally block runs.
                var dictionary = this.ParseErrorData(ex);
                if (dictionary != null && dictionary.ContainsKey("errorCode") &&
                    dictionary["errorCode"].Equals("user_activation_needed"))
                {
                    flag = true;
                    LogProvider.Log.Error(this, "License activation required", ex);
                    throw new oPrOEFNdKNeibxmqGcD.LicenseRejectedException();
                }

                // Other activation-related error codes found on the exception are reported as a
                // LicenseRequiredException rather than a generic failure.
                if (Utils.GetErrorCodes(ex).Any(x =>
                        x.Equals("activation_required") || x.Equals("user_activation_needed")))
                {
                    LogProvider.Log.Error(this, "License serial is invalid or corrupted", ex);
                    throw new XKsmFdNTMp2aiZBUJdO.LicenseRequiredException();
                }

                LogProvider.Log.Error(this, "LDE_System_checkLicenseAvailability", ex);
                throw new LicenseFaults.LicenseException("Failed to add new license", ex);
            }
            catch (XKsmFdNTMp2aiZBUJdO.LicenseRequiredException)
            {
                LogProvider.Log.Error(this, "License serial is invalid or corrupted");
                throw;
            }
            catch (Exception ex3)
            {
                LogProvider.Log.Error(this, "Failed to add new license", ex3);
                throw new v6XhpPNiZAJHLOUMAi3.LicenseServiceException("License wrong input, license is invalid or corrupted",
                    ex3);
            }
            finally
            {
                // Runs on success and on every failure. If Validate threw, secureLicense still
                // holds the removed record's license or null, so the new record wraps that earlier
                // license rather than nothing.
                var representation = new LicenseInfo(secureLicense, requestedType.Value);
                this.licenses.Add(representation);
                // The flag is set only on the user_activation_needed path, so only that path marks
                // the record as activated with the requested serial.
                if (flag && secureLicense == null)
                {
                    representation.SetActivated(true);
                    representation.Serial = serial;
                }

                // Only the new record's expiry is refreshed, not the whole list.
                this.UpdateExpiryDates(new ILicenseInfo[] { representation });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, string> ParseErrorData(Exception ex)
        {
            // Returns null when the exception is null, when its text lacks the DATA marker, or
            // when extraction or JSON parsing fails; parse errors are logged, not thrown.
            Dictionary<string, string> result = null;
            if (ex == null)
            {
                return result;
            }

            var text = ex.ToString();
            try
            {
                if (text.Contains("DATA ******"))
                {
                    text = text.Substring(text.IndexOf("DATA ******"));
                    text = text.Substring(0, text.IndexOf("******")).Replace("DATA ******", "");
                    result = JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
                    return result;
                }
            }
            catch (Exception ex2)
            {
                LogProvider.Log.Error(this, "Error", ex2);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string EncryptPayload(string text)
        {
            var randomBytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }

            // Appends a six-digit decimal before encryption: 100000 plus the random uint modulo
            // 899999 falls in 100000..999998. Example: 1000000 % 899999 = 100001, giving "200001".
            var randomNumber = (100000 + BitConverter.ToUInt32(randomBytes, 0) % 899999).ToString();
            return SecurityUtils.EncryptStringRSA(text + randomNumber,
                "<RSAKeyValue><Modulus>p7SoMzä0znMrgrY0yfwgnSZQfti0d1/xyzps1LkGWVqzHOTZ7qrfb4fHjghslnE6acO26zI2RZPSXlJqBlng05w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateExpiryDates(IEnumerable<ILicenseInfo> licenseInfos)
        {
            // Only non-trial records that have a serial get an expiry date; their order here is
            // the order dates are matched back below.
            var paidLicenses = licenseInfos.Where(x => string.IsNullOrWhiteSpace(x.Serial) == false && x.IsTrial == false).ToArray();
            var array = paidLicenses.Select(x => SecurityUtils.EncryptStringRSA(x.Serial,
                "<RSAKeyValue><Modulus>p7SoMzä0znMrgrY0yfwgnSZQfti0d1/xyzps1LkGWVqzHOTZ7qrfb4fHjghslnE6acO26zI2RZPSXlJqBlng05w==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>")).ToArray();
            // With no such records the server is not contacted.
            if (array.Length < 1)
            {
                return;
            }

            var array2 = this.GetExpiryDates(array);
            // Dates are paired with records by position, so any length mismatch leaves every
            // record unchanged rather than assigning dates to the wrong license.
            if (array.Length != array2.Length)
            {
                LogProvider.Log.Error(this, "All licenses were not updated with expiry date.");
                return;
            }

            // Example: serials [A, B] and dates [d1, d2] give A the date d1 and B the date d2.
            for (var i = 0; i < array.Length; i++)
            {
                paidLicenses[i].SetExpiryDate(array2[i]);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime[] GetExpiryDates(string[] encryptedSerials)
        {
            try
            {
                using (var deployLXLicensingServer = new DeployLXLicensingServer())
                {
                    return deployLXLicensingServer.GetExpiryDate(encryptedSerials);
                }
            }
            catch (Exception ex)
            {
                LogProvider.Log.Error(this, "Failed to contact preforce server.", ex);
                // On any failure each serial gets DateTime.MaxValue, so the lengths still match
                // and every paid record is treated as never expiring.
                return encryptedSerials.Select(_ => DateTime.MaxValue).ToArray();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ILicenseInfo> GetLicenses()
        {
            if (this.isLoaded == false)
            {
                // Throws until RefreshLicenses has run at least once.
                throw new PCCInternalException(new NonLocalizableString("Can't read license information."));
            }

            return this.licenses;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasActivatedLicense()
        {
            // False before the first refresh even if ActivateSerial has already added records.
            return this.isLoaded && this.licenses.Any(x => x.IsValid());
        }

        public bool IsTrial
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var array = this.licenses.Where(x => x.IsValid()).ToArray();
                // True only when loaded, at least one record is valid, and every valid record is a
                // trial.
                return this.isLoaded && array.Length != 0 && array.All(x => x.IsTrial);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasExpiringLicense()
        {
            // True when no record is valid but some record reports itself expired.
            return !this.HasActivatedLicense() && this.licenses.Any(x => x.IsExpired());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasValidActivation()
        {
            return this.HasActivatedLicense() && this.licenses.Any(x => x.IsRegistered());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasAnyLicense()
        {
            // Unlike the other queries, this one ignores isLoaded.
            return this.licenses.Any(x => x.IsActivated());
        }

        public bool IsUpgradable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseType? ParseLicenseType(string serial)
        {
            // Prefixes are matched ordinally and the trial ones are tested first; a null serial
            // throws here, which ActivateSerial prevents by rejecting blank serials first.
            if (serial.StartsWith("1-KVY75-3AY7Y-LG55E", StringComparison.Ordinal) ||
                serial.StartsWith("ZO2CK-5YSUY-MZWTE-1XFAY", StringComparison.Ordinal) ||
                serial.StartsWith("2-V8BQW-PL231-8GPO3", StringComparison.Ordinal))
            {
                return LicenseType.Trial;
            }

            if (serial.StartsWith("ZU9EH-JJH8I-6WBJ7", StringComparison.Ordinal))
            {
                return LicenseType.Normal;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsHandWithinLicenseLimits(HandHistory handHistory)
        {
            if (handHistory?.GameDescription == null)
            {
                return false;
            }

            // Only valid records set the limits, and when any valid non-trial record exists the
            // trial ones are ignored.
            var validLicenses = (from x in this.licenses
                where x.IsValid()
                select x).ToArray();
            if (validLicenses.Any(x => x.IsTrial == false))
            {
                validLicenses =
                    (from x in validLicenses
                        where x.IsTrial == false
                        select x).ToArray();
            }

            // No valid record means no hand is within limits.
            if (validLicenses.Length == 0)
            {
                LogProvider.Log.Info("IsLimitReached is true, because there are no licenses available.");
                return false;
            }

            // The highest limits across the chosen records apply: Balance bounds the tournament
            // prize pool and ExecutableDaysLimit bounds the big blind.
            var num = validLicenses.Max(x => x.Balance());
            var num2 = validLicenses.Max(x => x.ExecutableDaysLimit());
            // A tournament compares only its prize pool, with the big blind taken as 0; a cash
            // game compares only its big blind, with a prize pool of 0. Example: cash game with
            // big blind 2 and a highest ExecutableDaysLimit of 5 passes when the highest Balance
            // is at least 0.
            var num3 = handHistory.GameDescription.IsTournament
                ? handHistory.GameDescription.Tournament.BuyIn.PrizePoolValue
                : 0m;
            var num4 = handHistory.GameDescription.IsTournament
                ? 0m
                : handHistory.GameDescription.Limit.BigBlind;
            var flag = num4 <= num2 && num3 <= num;
            // Both the hand's values and the license maxima are logged whenever the hand is
            // outside the limits.
            if (!flag)
            {
                LogProvider.Log.Info(string.Format("{0} BB: {1}, Prize pool: {2}",
                    handHistory.GameDescription.GameType, num4, num3));
                LogProvider.Log.Info(
                    string.Format("Licenses: Max BB: {0}, Max PrizePool: {1}", num2, num));
            }

            return flag;
        }
    }
}
