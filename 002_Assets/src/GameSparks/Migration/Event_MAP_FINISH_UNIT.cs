/*
 * Builds a plain log-event call fixed to MAP_FINISH_UNIT. A chained setter attaches a unitData
 * object, and BuildResponse casts the reply to GSData and wraps it as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_MAP_FINISH_UNIT : GSTypedRequest<LogEventRequest_MAP_FINISH_UNIT, LogEventResponse>
	{
		public LogEventRequest_MAP_FINISH_UNIT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "MAP_FINISH_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {gain:1,unitId:"",unitData:{unitId:"",posX:0,posY:0}}
		/// </summary>
		public LogEventRequest_MAP_FINISH_UNIT Set_unitData(GSData value)
		{
			// The key is the lowercase unitData. The object carries a gain value and a unit id
			// next to a nested unitData object with position fields.
			request.AddObject("unitData", value);
			return this;
		}
	}
}
