/*
 * Builds a plain log-event call fixed to MAIL_GIFT_SEND. A chained setter attaches an EVENT_DATA
 * object, and BuildResponse casts the reply to GSData and wraps it as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAIL_GIFT_SEND : GSTypedRequest<LogEventRequest_MAIL_GIFT_SEND, LogEventResponse>
	{
		public LogEventRequest_MAIL_GIFT_SEND() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAIL_GIFT_SEND");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {mailId:"", spend:{},gain:{}}
		/// </summary>
		public LogEventRequest_MAIL_GIFT_SEND Set_EVENT_DATA(GSData value)
		{
			// AddObject keeps the spend and gain maps as nested data rather than text.
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
