/*
 * Builds a plain log-event call fixed to MAP_FINISH_NOW. A chained setter adds an EVENT_DATA
 * value, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAP_FINISH_NOW : GSTypedRequest<LogEventRequest_MAP_FINISH_NOW, LogEventResponse>
	{
		public LogEventRequest_MAP_FINISH_NOW() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAP_FINISH_NOW");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {unitId:"", posX:0, posY:0}
		/// </summary>
		public LogEventRequest_MAP_FINISH_NOW Set_EVENT_DATA(string value)
		{
			// EVENT_DATA is a string here, so the unit id and coordinates go to the server as one
			// text value, not as a nested object.
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}
}
