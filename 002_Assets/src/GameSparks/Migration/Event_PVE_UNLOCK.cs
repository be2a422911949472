/*
 * Builds a plain log-event call fixed to PVE_UNLOCK. A chained setter adds an EVENT_DATA value,
 * and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_PVE_UNLOCK : GSTypedRequest<LogEventRequest_PVE_UNLOCK, LogEventResponse>
	{
		public LogEventRequest_PVE_UNLOCK() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PVE_UNLOCK");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {pveId:""}
		/// </summary>
		public LogEventRequest_PVE_UNLOCK Set_EVENT_DATA(string value)
		{
			// The id to unlock is sent as a string through AddString, not as an object.
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}
}
