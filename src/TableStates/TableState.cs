using System;
using System.Collections.Generic;
using GameCodes;
using PotTypes;
using SearchModels;
using TableUsers;

namespace TableStates
{
    /// <summary>
    /// What the converter knows about one table: the room, its seats, the hero and the packages
    /// of the hand being recorded. Amounts are in hundredths.
    /// </summary>
    internal class TableState
    {
        private readonly List<PackageEnvelope> packages = new List<PackageEnvelope>();
        private readonly List<Action> pendingActions = new List<Action>();
        private readonly Dictionary<int, TableUser> seatUsers = new Dictionary<int, TableUser>();
        private readonly List<int> standUpSeats = new List<int>();
        private long clientId;
        private long connectionId;
        private IntPtr handle;
        private long roomId;
        private GameCode gameCode;
        private PotType potType;
        private string tableName;
        private decimal blindLevel;
        private int maxSeats;
        private long heroId;
        private string heroName;
        private int heroSeat;
        private bool isOmaha;
        private bool isPaused;
        private bool isPrimary;
        private bool isTournament;
        private bool handStarted;
        private string orderId;
        private string tournamentId;
        private string tournamentName;
        private long buyIn;
        private long bounty;
        private long rebuy;
        private DateTime startDate;
        private long[] pots;

        public decimal Ante { get; set; }

        public List<PackageEnvelope> GetPackages() => packages;

        public List<Action> GetPendingActions() => pendingActions;

        public Dictionary<int, TableUser> GetSeatUsers() => seatUsers;

        public List<int> GetStandUpSeats() => standUpSeats;

        public void SetClientId(long value) => clientId = value;

        public long GetConnectionId() => connectionId;

        public void SetConnectionId(long value) => connectionId = value;

        public IntPtr GetHandle() => handle;

        public void SetHandle(IntPtr value) => handle = value;

        public long GetRoomId() => roomId;

        public void SetRoomId(long value) => roomId = value;

        /// <summary>
        /// The room is the table, so its id is the room id.
        /// </summary>
        public long GetTableId() => roomId;

        public GameCode GetGameCode() => gameCode;

        public void SetGameCode(GameCode value) => gameCode = value;

        public PotType GetPotType() => potType;

        public void SetPotType(PotType value) => potType = value;

        public string GetTableName() => tableName;

        public void SetTableName(string value) => tableName = value;

        /// <summary>
        /// The blind level is the big blind.
        /// </summary>
        public void SetBlindLevel(decimal value) => blindLevel = value;

        public decimal GetBigBlind() => blindLevel;

        /// <summary>
        /// The small blind is half the blind level.
        /// </summary>
        public decimal GetSmallBlind() => blindLevel / 2;

        public int GetMaxPlayers() => maxSeats;

        public void SetMaxSeats(int value) => maxSeats = value;

        public long GetHeroId() => heroId;

        public void SetHeroId(long value) => heroId = value;

        public string GetHeroName() => heroName;

        public void SetHeroName(string value) => heroName = value;

        public int GetHeroSeat() => heroSeat;

        public void SetHeroSeat(int value) => heroSeat = value;

        public bool IsOmaha() => isOmaha;

        public void SetIsOmaha(bool value) => isOmaha = value;

        public bool IsPaused() => isPaused;

        public void SetIsPaused(bool value) => isPaused = value;

        public bool IsPrimary() => isPrimary;

        public void SetIsPrimary(bool value) => isPrimary = value;

        public bool IsTournament() => isTournament;

        public void SetIsTournament(bool value) => isTournament = value;

        public bool IsHandStarted() => handStarted;

        public void SetHandStarted(bool value) => handStarted = value;

        /// <summary>
        /// The tournament's order id ("room-start"); null at cash tables.
        /// </summary>
        public string GetOrderId() => orderId;

        public void SetOrderId(string value) => orderId = value;

        /// <summary>
        /// The tournament key is the order id under another name.
        /// </summary>
        public void SetTournamentKey(string value) => orderId = value;

        public string GetTournamentId() => tournamentId;

        public void SetTournamentId(string value) => tournamentId = value;

        public string GetTournamentName() => tournamentName;

        public void SetTournamentName(string value) => tournamentName = value;

        public long GetBuyIn() => buyIn;

        public void SetBuyIn(long value) => buyIn = value;

        /// <summary>
        /// A tournament without a buy-in is a freeroll.
        /// </summary>
        public bool IsFreeroll() => buyIn == 0L;

        public long GetBounty() => bounty;

        public void SetBounty(long value) => bounty = value;

        public decimal GetRebuy() => rebuy;

        public void SetRebuy(long value) => rebuy = value;

        /// <summary>
        /// The room messages carry no add-on, so none is counted.
        /// </summary>
        public decimal GetAddon() => 0m;

        public DateTime GetStartDate() => startDate;

        public void SetStartDate(DateTime value) => startDate = value;

        public void SetPots(long[] value) => pots = value;
    }
}
