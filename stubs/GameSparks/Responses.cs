// Stand-in for the GameSparks SDK's response classes: typed views over the response data the server stand-in sent.
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse { public LogEventResponse(GSData data) : base(data) { } }
    public class LogChallengeEventResponse : GSTypedResponse { public LogChallengeEventResponse(GSData data) : base(data) { } }
    public class AuthenticationResponse : GSTypedResponse { public AuthenticationResponse(GSData data) : base(data) { } }
    public class ChangeUserDetailsResponse : GSTypedResponse { public ChangeUserDetailsResponse(GSData data) : base(data) { } }
    public class BuyVirtualGoodResponse : GSTypedResponse { public BuyVirtualGoodResponse(GSData data) : base(data) { } }
    public class ConsumeVirtualGoodResponse : GSTypedResponse { public ConsumeVirtualGoodResponse(GSData data) : base(data) { } }
    public class LeaderboardDataResponse : GSTypedResponse { public LeaderboardDataResponse(GSData data) : base(data) { } }
    public class AroundMeLeaderboardResponse : GSTypedResponse { public AroundMeLeaderboardResponse(GSData data) : base(data) { } }
    public class GetDownloadableResponse : GSTypedResponse { public GetDownloadableResponse(GSData data) : base(data) { } }
    public class GetTeamResponse : GSTypedResponse { public GetTeamResponse(GSData data) : base(data) { } }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public AccountDetailsResponse(GSData data) : base(data) { }
        public string DisplayName { get { return response.GetString("displayName"); } }
        public string UserId { get { return response.GetString("userId"); } }
        public long? Currency1 { get { return response.GetNumber("currency1"); } }
        public long? Currency2 { get { return response.GetNumber("currency2"); } }
        public long? Currency3 { get { return response.GetNumber("currency3"); } }
        public long? Currency4 { get { return response.GetNumber("currency4"); } }
        public GSData VirtualGoods { get { return response.GetObject("virtualGoods"); } }
        /// <summary>
        /// The SDK reads this list with GetStringList; this stub reads it as an object list and
        /// keeps only the string entries.
        /// </summary>
        public List<string> Achievements { get { return response.GetObjectList("achievements")?.OfType<string>().ToList(); } }
        public _Location Location { get { var l = response.GetObject("location"); return l == null ? null : new _Location(l); } }

        public class _Location : GSTypedResponse
        {
            public _Location(GSData data) : base(data) { }
            public string City { get { return response.GetString("city"); } }
            public string Country { get { return response.GetString("country"); } }
        }
    }

    public class ListVirtualGoodsResponse : GSTypedResponse
    {
        public ListVirtualGoodsResponse(GSData data) : base(data) { }
        public IEnumerable<_VirtualGood> VirtualGoods { get { return response.GetGSDataList("virtualGoods")?.Select(d => new _VirtualGood(d)); } }

        public class _VirtualGood : GSTypedResponse
        {
            /// <summary>
            /// The SDK's _VirtualGood also exposes fields such as Description and Currency1Cost to
            /// Currency6Cost; this stub reads only the short code, name, tags and currency4Cost.
            /// </summary>
            public _VirtualGood(GSData data) : base(data) { }
            public string ShortCode { get { return response.GetString("shortCode"); } }
            public string Name { get { return response.GetString("name"); } }
            public string Tags { get { return response.GetString("tags"); } }
            public long? Currency4Cost { get { return response.GetNumber("currency4Cost"); } }
        }
    }
}
