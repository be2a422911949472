/*
 * Builds a plain log-event call fixed to MAP_VISIT_PLAYER. A chained setter attaches an EVENT_DATA
 * object, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAP_VISIT_PLAYER : GSTypedRequest<LogEventRequest_MAP_VISIT_PLAYER, LogEventResponse>
	{
		public LogEventRequest_MAP_VISIT_PLAYER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAP_VISIT_PLAYER");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// { gain : {}, userId : "" }
		/// </summary>
		public LogEventRequest_MAP_VISIT_PLAYER Set_EVENT_DATA(GSData value)
		{
			// AddObject keeps the gain map and the visited user id as nested fields rather than
			// flattening them to text.
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
