/*
 * Builds a plain log-event call fixed to MISSION_UPDATE. A chained setter attaches an EVENT_DATA
 * object, and BuildResponse casts the reply to GSData and wraps it as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MISSION_UPDATE : GSTypedRequest<LogEventRequest_MISSION_UPDATE, LogEventResponse>
	{
		public LogEventRequest_MISSION_UPDATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MISSION_UPDATE");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {mission:{},subscriberCode:"vip"}
		/// </summary>
		public LogEventRequest_MISSION_UPDATE Set_EVENT_DATA(GSData value)
		{
			// The mission object and subscriber code travel together as one nested GSData under
			// EVENT_DATA.
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
