/*
 * Builds a plain log-event call fixed to PVE_MATCH_END. A chained setter adds an EVENT_DATA value,
 * and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_PVE_MATCH_END : GSTypedRequest<LogEventRequest_PVE_MATCH_END, LogEventResponse>
	{
		public LogEventRequest_PVE_MATCH_END() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PVE_MATCH_END");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {forceId:"xxxxxxxx", result:False}
		/// </summary>
		public LogEventRequest_PVE_MATCH_END Set_EVENT_DATA(string value)
		{
			// EVENT_DATA is a string here, so the force id and the match result must be passed
			// together as text.
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}
}
