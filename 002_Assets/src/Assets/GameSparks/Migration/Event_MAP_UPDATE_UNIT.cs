/*
 * Builds a plain log-event call fixed to MAP_UPDATE_UNIT. It carries one EVENT_DATA object set
 * through a chained setter, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAP_UPDATE_UNIT : GSTypedRequest<LogEventRequest_MAP_UPDATE_UNIT, LogEventResponse>
	{
		public LogEventRequest_MAP_UPDATE_UNIT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAP_UPDATE_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// No shape is given for EVENT_DATA here; the caller's GSData is attached under that key as
		/// a nested object.
		/// </summary>
		public LogEventRequest_MAP_UPDATE_UNIT Set_EVENT_DATA(GSData value)
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
