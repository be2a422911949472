/*
 * Builds a plain log-event call fixed to PLAYER_GAIN_EXP. A chained setter attaches an EVENT_DATA
 * object, and BuildResponse wraps the reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_PLAYER_GAIN_EXP : GSTypedRequest<LogEventRequest_PLAYER_GAIN_EXP, LogEventResponse>
	{
		public LogEventRequest_PLAYER_GAIN_EXP() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PLAYER_GAIN_EXP");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogEventResponse((GSData)response);
        }

		/// <summary>
		/// {curExp:0,preLv:0,curLevel:1,curMaxExp:5}
		/// </summary>
		public LogEventRequest_PLAYER_GAIN_EXP Set_EVENT_DATA(GSData value)
		{
			// The experience and level numbers are sent as a nested object, so each stays a
			// separate field.
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
