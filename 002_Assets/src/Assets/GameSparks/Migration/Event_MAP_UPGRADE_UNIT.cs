/*
 * Builds a plain log-event call fixed to MAP_UPGRADE_UNIT. A chained setter adds the UPGRADED_UNIT
 * value, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAP_UPGRADE_UNIT : GSTypedRequest<LogEventRequest_MAP_UPGRADE_UNIT, LogEventResponse>
	{
		public LogEventRequest_MAP_UPGRADE_UNIT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAP_UPGRADE_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {unitId:"", unitName:"", unitLevel:0, posX:0, posY:0}
		/// </summary>
		public LogEventRequest_MAP_UPGRADE_UNIT Set_UPGRADED_UNIT(string value)
		{
			// The value is sent as a string, so the caller must already have encoded the unit
			// fields described above as text.
			request.AddString("UPGRADED_UNIT", value);
			return this;
		}
	}
}
