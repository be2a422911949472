/*
 * Builds a challenge log-event call fixed to PLAYER_GAIN_EXP. A challenge instance id and an
 * EVENT_DATA object are set through chained setters, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_PLAYER_GAIN_EXP : GSTypedRequest<LogChallengeEventRequest_PLAYER_GAIN_EXP, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PLAYER_GAIN_EXP() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PLAYER_GAIN_EXP");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_PLAYER_GAIN_EXP SetChallengeInstanceId(string challengeInstanceId)
		{
			// The id is written under challengeInstanceId and the same instance is returned for
			// chaining.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {curExp:0,preLv:0,curLevel:1,curMaxExp:5}
		/// </summary>
		public LogChallengeEventRequest_PLAYER_GAIN_EXP Set_EVENT_DATA(GSData value)
		{
			// The experience and level fields are sent as a nested object, so numbers such as
			// curExp and curLevel stay separate values.
			request.AddObject("EVENT_DATA", value);
			return this;
		}

	}
}
