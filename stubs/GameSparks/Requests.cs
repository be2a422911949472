// Stand-in for the GameSparks SDK's request classes: each fills its request data and builds its typed response.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base("LogEventRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new LogEventResponse(response); }
        public LogEventRequest SetEventKey(string eventKey) { request.AddString("eventKey", eventKey); return this; }
        public LogEventRequest SetEventAttribute(string name, string value) { request.AddString(name, value); return this; }
        public LogEventRequest SetEventAttribute(string name, long value) { request.AddNumber(name, value); return this; }
        public LogEventRequest SetEventAttribute(string name, GSData value) { request.AddObject(name, value); return this; }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base("AccountDetailsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AccountDetailsResponse(response); }
    }

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest() : base("AuthenticationRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }
        public AuthenticationRequest SetUserName(string userName) { request.AddString("userName", userName); return this; }
        public AuthenticationRequest SetPassword(string password) { request.AddString("password", password); return this; }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AuthenticationResponse(response); }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base("ChangeUserDetailsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new ChangeUserDetailsResponse(response); }
        public ChangeUserDetailsRequest SetDisplayName(string displayName) { request.AddString("displayName", displayName); return this; }
    }

    public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse>
    {
        public ListVirtualGoodsRequest() : base("ListVirtualGoodsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new ListVirtualGoodsResponse(response); }
    }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        public BuyVirtualGoodsRequest() : base("BuyVirtualGoodsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new BuyVirtualGoodResponse(response); }
        public BuyVirtualGoodsRequest SetCurrencyType(long currencyType) { request.AddNumber("currencyType", currencyType); return this; }
        public BuyVirtualGoodsRequest SetQuantity(long quantity) { request.AddNumber("quantity", quantity); return this; }
        public BuyVirtualGoodsRequest SetShortCode(string shortCode) { request.AddString("shortCode", shortCode); return this; }
    }

    public class ConsumeVirtualGoodRequest : GSTypedRequest<ConsumeVirtualGoodRequest, ConsumeVirtualGoodResponse>
    {
        public ConsumeVirtualGoodRequest() : base("ConsumeVirtualGoodRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new ConsumeVirtualGoodResponse(response); }
        public ConsumeVirtualGoodRequest SetQuantity(long quantity) { request.AddNumber("quantity", quantity); return this; }
        public ConsumeVirtualGoodRequest SetShortCode(string shortCode) { request.AddString("shortCode", shortCode); return this; }
    }

    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest() : base("GooglePlayBuyGoodsRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new BuyVirtualGoodResponse(response); }
        public GooglePlayBuyGoodsRequest SetSignedData(string signedData) { request.AddString("signedData", signedData); return this; }
        public GooglePlayBuyGoodsRequest SetSignature(string signature) { request.AddString("signature", signature); return this; }
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        public LeaderboardDataRequest() : base("LeaderboardDataRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new LeaderboardDataResponse(response); }
        public LeaderboardDataRequest SetEntryCount(long entryCount) { request.AddNumber("entryCount", entryCount); return this; }
        public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode) { request.AddString("leaderboardShortCode", shortCode); return this; }
    }

    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        public AroundMeLeaderboardRequest() : base("AroundMeLeaderboardRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new AroundMeLeaderboardResponse(response); }
        public AroundMeLeaderboardRequest SetEntryCount(long entryCount) { request.AddNumber("entryCount", entryCount); return this; }
        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string shortCode) { request.AddString("leaderboardShortCode", shortCode); return this; }
    }

    public class GetDownloadableRequest : GSTypedRequest<GetDownloadableRequest, GetDownloadableResponse>
    {
        public GetDownloadableRequest() : base("GetDownloadableRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new GetDownloadableResponse(response); }
        public GetDownloadableRequest SetShortCode(string shortCode) { request.AddString("shortCode", shortCode); return this; }
    }

    public class GetTeamRequest : GSTypedRequest<GetTeamRequest, GetTeamResponse>
    {
        public GetTeamRequest() : base("GetTeamRequest") { }
        protected override GSTypedResponse BuildResponse(GSObject response) { return new GetTeamResponse(response); }
        public GetTeamRequest SetTeamId(string teamId) { request.AddString("teamId", teamId); return this; }
        public GetTeamRequest SetTeamType(string teamType) { request.AddString("teamType", teamType); return this; }
    }
}
