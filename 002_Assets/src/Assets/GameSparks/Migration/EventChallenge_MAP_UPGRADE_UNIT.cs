/*
 * Builds a challenge log-event call fixed to MAP_UPGRADE_UNIT. A challenge instance id and an
 * UPGRADED_UNIT value are set through chained setters, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAP_UPGRADE_UNIT : GSTypedRequest<LogChallengeEventRequest_MAP_UPGRADE_UNIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAP_UPGRADE_UNIT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAP_UPGRADE_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAP_UPGRADE_UNIT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {unitId:"", unitName:"", unitLevel:0, posX:0, posY:0}
		/// </summary>
		public LogChallengeEventRequest_MAP_UPGRADE_UNIT Set_UPGRADED_UNIT(string value)
		{
			// UPGRADED_UNIT goes in through AddString and the parameter is a string, so the unit
			// fields described above must already be combined into text by the caller. The server
			// receives a string attribute, not a nested object.
			request.AddString("UPGRADED_UNIT", value);
			return this;
		}

	}
}
