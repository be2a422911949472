/*
 * Builds a plain log-event call fixed to MAIL_GIFT_DELETE_MULTIPLE. An EVENT_DATA object, which
 * can hold an array of mail ids, is added through a chained setter, and BuildResponse wraps the
 * reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAIL_GIFT_DELETE_MULTIPLE : GSTypedRequest<LogEventRequest_MAIL_GIFT_DELETE_MULTIPLE, LogEventResponse>
	{
		public LogEventRequest_MAIL_GIFT_DELETE_MULTIPLE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAIL_GIFT_DELETE_MULTIPLE");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// { mailIDs:[], spend:{}, gain:{} }
		/// </summary>
		public LogEventRequest_MAIL_GIFT_DELETE_MULTIPLE Set_EVENT_DATA(GSData value)
		{
			// One object under EVENT_DATA carries every mail id in the request.
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
