/*
 * Builds a plain log-event call fixed to MAIL_GIFT_DELETE, with no challenge id. Its single
 * chained setter attaches EVENT_DATA, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAIL_GIFT_DELETE : GSTypedRequest<LogEventRequest_MAIL_GIFT_DELETE, LogEventResponse>
	{
		public LogEventRequest_MAIL_GIFT_DELETE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAIL_GIFT_DELETE");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// { mailID:"", spend:{}, gain:{} }
		/// </summary>
		public LogEventRequest_MAIL_GIFT_DELETE Set_EVENT_DATA(GSData value)
		{
			// The data is attached as an object, so the mail id and the spend and gain maps stay
			// structured.
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
