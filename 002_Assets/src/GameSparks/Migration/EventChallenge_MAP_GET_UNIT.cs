/*
 * Builds a challenge log-event call fixed to MAP_GET_UNIT. A challenge instance id and a unitData
 * object are set through chained setters, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAP_GET_UNIT : GSTypedRequest<LogChallengeEventRequest_MAP_GET_UNIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAP_GET_UNIT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAP_GET_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            // The reply is cast to GSData because the response wrapper's constructor takes that
            // type.
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAP_GET_UNIT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {posX:0,posY:0}
		/// </summary>
		public LogChallengeEventRequest_MAP_GET_UNIT Set_unitData(GSData value)
		{
			// The position object is attached under unitData as nested data, so posX and posY stay
			// separate fields.
			request.AddObject("unitData", value);
			return this;
		}

	}
}
