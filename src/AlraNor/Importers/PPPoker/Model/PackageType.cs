namespace AlraNor.Importers.PPPoker.Model
{
    /// <summary>
    /// The kind of a client package, carried in bytes 6-7 of its frame (see PbPacketParser).
    /// </summary>
    internal enum PackageType
    {
        ActionBRC = 1,
        BlindStatusBRC = 2,
        ChangeTableRSP = 3,
        DealerInfoRSP = 4,
        DisconnectBRC = 5,
        EnterRoomRSP = 6,
        EvChopInfoBRC = 7,
        ExitGameRSP = 8,
        GetUserMarksREQ = 9,
        GetUserMarksRSP = 10,
        HandCardRSP = 11,
        HeartBeatREQ = 12,
        HeartBeatRSP = 13,
        LeaveRoomRSP = 14,
        RoundOverBRC = 15,
        RoundStartBRC = 16,
        RunItMultiTimesResultBRC = 17,
        SelUserInfoRSP = 18,
        ShowHandRSP = 19,
        ShowMyCardBRC = 20,
        SitDownBRC = 21,
        SitDownRSP = 22,
        StandUpBRC = 23,
        StandUpRSP = 24,
        TableGameOverRSP = 25,
        UserSngOverRSP = 26,
        WinnerRSP = 27
    }
}
