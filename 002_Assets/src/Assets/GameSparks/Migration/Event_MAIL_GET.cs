/*
 * Builds a plain, non-challenge GameSparks log-event call fixed to MAIL_GET, with no other
 * attributes. It can be sent right after construction, and BuildResponse wraps the reply as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAIL_GET : GSTypedRequest<LogEventRequest_MAIL_GET, LogEventResponse>
	{
		public LogEventRequest_MAIL_GET() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAIL_GET");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }
	}
}
