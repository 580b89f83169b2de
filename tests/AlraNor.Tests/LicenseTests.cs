using System;
using System.Linq;
using AlraNor.Common.Exceptions;
using AlraNor.Entities;
using AlraNor.Licensing;
using AlraNor.ViewModels;
using DeployLX.Licensing.v5;
using HandHistories.Objects.GameDescription;
using HandHistories.Objects.Hand;
using LicenseGuard;
using Licensing2;
using Microsoft.Practices.ServiceLocation;
using Unity;
using Xunit;

namespace AlraNor.Tests
{
    [Collection("app")]
    public class LicenseTests
    {
        /// <summary>
        /// The manager parses this serial as Normal. Only its kind matters here, because every
        /// activation is refused.
        /// </summary>
        private const string NormalSerial = "ZU9EH-JJH8I-6WBJ7-T35T0";

        private readonly AppFixture fixture;

        private readonly ILicenseManager manager = ServiceLocator.Current.GetInstance<ILicenseManager>();

        public LicenseTests(AppFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RefreshWithTheRefusingServerFindsNoActivatedLicence()
        {
            // RefreshLicenses returns false when no licence validates.
            Assert.False(manager.RefreshLicenses());
            Assert.False(manager.HasActivatedLicense());
            Assert.False(manager.IsTrial);
            Assert.All(manager.GetLicenses(), x => Assert.False(x.IsValid()));
        }

        [Fact]
        public void ActivateSerialRejectsAnEmptySerialAndAnUnknownPrefix()
        {
            // Blank serials and unknown prefixes fail with PCCInternalException, not with the
            // licence exception that a refusal gives.
            Assert.Throws<PCCInternalException>(() => manager.ActivateSerial(" ", "a@example.org"));
            Assert.Throws<PCCInternalException>(() => manager.ActivateSerial("AB123-45678", "a@example.org"));
        }

        [Fact]
        public void ActivatingANormalSerialEndsInTheRefusalAndKeepsOneRefusedLicence()
        {
            manager.RefreshLicenses();
            Assert.Equal(LicenseType.Normal, manager.ParseLicenseType(NormalSerial));

            var ex = Assert.Throws<LicenseFaults.LicenseException>(() => manager.ActivateSerial(NormalSerial, "a@example.org"));
            // The refusal arrives wrapped: a LicenseException outside, a NoLicenseException
            // inside.
            Assert.IsType<NoLicenseException>(ex.InnerException);
            Assert.False(manager.HasActivatedLicense());
            // The refused licence replaces the normal one the refresh left.
            Assert.Single(manager.GetLicenses(), x => x.Kind() == LicenseType.Normal && !x.IsValid());
        }

        [Fact]
        public void RegistrationShowsTheRefusalOfItsActivation()
        {
            // The bootstrapper refreshes the licences before it raises the registration popup.
            manager.RefreshLicenses();
            var viewModel = fixture.Container.Resolve<RegistrationViewModel>();
            var closed = 0;
            viewModel.Closed += (s, e) => closed++;
            viewModel.Configure(null);
            viewModel.Email = "a@example.org";
            viewModel.Serial = NormalSerial;

            viewModel.ActivateCommand.Execute().Subscribe();

            // A failed activation keeps the popup open, and its list matches the manager's
            // licences afterwards.
            Assert.Equal("Failed to add new license", viewModel.ErrorMessage);
            Assert.Equal(0, closed);
            Assert.Equal(manager.GetLicenses().Count(), viewModel.Licenses.Count);
        }

        [Fact]
        public void LicenceSubTypeFollowsTheThirdCharacterOfTheSerial()
        {
            var cases = new[]
            {
                ("ZUS12", LicenseSubType.ShortTerm),
                ("ZUP12", LicenseSubType.ShortTerm),
                ("ZUL12", LicenseSubType.LongTerm),
                ("ZUT12", LicenseSubType.Trial),
                ("ZUl12", LicenseSubType.None),
                ("ZU", LicenseSubType.None)
            };
            // Only the third character decides: S and P give short term, L long term, T trial. A
            // lower-case letter, or a serial shorter than three characters, gives None.
            foreach (var (serial, subType) in cases)
            {
                Assert.Equal(subType, new LicenseInfo(Refused(serial), LicenseType.Normal).LicenseSubType);
            }

            // Without a licence the serial set on the info counts; with one, the licence's serial.
            var bare = new LicenseInfo(null, LicenseType.Normal) { Serial = "ZUL12" };
            Assert.Equal(LicenseSubType.LongTerm, bare.LicenseSubType);
            var attached = new LicenseInfo(Refused("ZUS12"), LicenseType.Normal) { Serial = "ZUL12" };
            Assert.Equal(LicenseSubType.ShortTerm, attached.LicenseSubType);
        }

        [Fact]
        public void TrialIsTheTrialKindOrAZkntSerialAndTakesItsExpiryFromTheMonitor()
        {
            // Remaining time comes from the licence's span, so 5 days reads just under 5 by the
            // time it is checked.
            var trial = new LicenseInfo(Refused("1-KVY75-3AY7Y-LG55E", 5), LicenseType.Trial);
            Assert.True(trial.IsTrial);
            Assert.InRange(trial.TimeRemaining().TotalDays, 4.9, 5);
            Assert.False(trial.IsExpired());

            // A ZKNT serial counts as trial even on an info of Normal kind.
            var zknt = new LicenseInfo(Refused("ZKNT-1234", 2), LicenseType.Normal);
            Assert.True(zknt.IsTrial);
            Assert.InRange(zknt.TimeRemaining().TotalDays, 1.9, 2);

            var normal = new LicenseInfo(Refused(NormalSerial, 5), LicenseType.Normal);
            Assert.False(normal.IsTrial);
            // A non-trial info reports zero time left, whatever span its licence carries.
            Assert.Equal(TimeSpan.Zero, normal.TimeRemaining());

            // The Trial kind alone is not enough: a null serial or a missing licence is not trial.
            Assert.False(new LicenseInfo(Refused(null), LicenseType.Trial).IsTrial);
            Assert.False(new LicenseInfo(null, LicenseType.Trial).IsTrial);

            // A run-out trial never has negative time left, and its expiry error marks it expired.
            var expired = new LicenseInfo(Refused("1-KVY75-3AY7Y-LG55E", -1), LicenseType.Trial);
            expired.SetLastError(new NoLicenseException("License has expired."));
            Assert.Equal(TimeSpan.Zero, expired.TimeRemaining());
            Assert.True(expired.IsExpired());
        }

        [Fact]
        public void NoHandIsWithinTheLimitsWithoutALicence()
        {
            manager.RefreshLicenses();
            var game = new GameDescriptor(EnumPokerSites.PPPoker, GameType.NoLimitHoldem,
                Limit.FromSmallBlindBigBlind(0.01m, 0.02m, Currency.All, false, 0m),
                TableType.FromTableTypeDescriptions(), SeatType.FromMaxPlayers(6, false), null);

            // Even a micro-stakes hand is outside the limits while no licence is activated.
            Assert.False(manager.IsHandWithinLicenseLimits(new HandHistory { GameDescription = game }));
        }

        /// <summary>A licence the library marks as trial, so no info built over it is valid.</summary>
        private static SecureLicense Refused(string serial, int days = 0)
        {
            return new SecureLicense(serial, TimeSpan.FromDays(days));
        }
    }
}
