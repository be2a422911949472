/*
 * Builds a plain log-event call fixed to MAP_MOVE_UNIT. A chained setter adds the MOVED_UNIT_DATA
 * value, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAP_MOVE_UNIT : GSTypedRequest<LogEventRequest_MAP_MOVE_UNIT, LogEventResponse>
	{
		public LogEventRequest_MAP_MOVE_UNIT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAP_MOVE_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {_id:'yourObjectId',posX:'0', posY:'0'}
		/// </summary>
		public LogEventRequest_MAP_MOVE_UNIT Set_MOVED_UNIT_DATA(string value)
		{
			// The moved-unit data is sent as a single string, so the object id and the new
			// position must be combined into text by the caller.
			request.AddString("MOVED_UNIT_DATA", value);
			return this;
		}
	}
}
