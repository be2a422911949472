/*
 * Builds a plain log-event call fixed to MAP_ADD_UNIT, with no challenge id. A chained setter adds
 * the UNIT_DATA value, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAP_ADD_UNIT : GSTypedRequest<LogEventRequest_MAP_ADD_UNIT, LogEventResponse>
	{
		public LogEventRequest_MAP_ADD_UNIT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAP_ADD_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {unitName:"", unitLevel:0, posX:1, posY:1}
		/// </summary>
		public LogEventRequest_MAP_ADD_UNIT Set_UNIT_DATA(string value)
		{
			// UNIT_DATA is a string, so the unit name, level and position described above must
			// already be encoded as text by the caller.
			request.AddString("UNIT_DATA", value);
			return this;
		}
	}
}
