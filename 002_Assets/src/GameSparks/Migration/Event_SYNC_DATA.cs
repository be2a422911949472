/*
 * Builds a plain log-event call fixed to SYNC_DATA, with no other attributes. It can be sent right
 * after construction, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_SYNC_DATA : GSTypedRequest<LogEventRequest_SYNC_DATA, LogEventResponse>
	{
		public LogEventRequest_SYNC_DATA() : base("LogEventRequest")
		{
			request.AddString("eventKey", "SYNC_DATA");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
	}
}
