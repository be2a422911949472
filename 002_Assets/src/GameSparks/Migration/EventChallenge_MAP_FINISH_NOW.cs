/*
 * Builds a challenge log-event call fixed to MAP_FINISH_NOW. It carries a challenge instance id
 * and an EVENT_DATA value, both set through chained setters, and BuildResponse wraps the reply as
 * a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAP_FINISH_NOW : GSTypedRequest<LogChallengeEventRequest_MAP_FINISH_NOW, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAP_FINISH_NOW() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAP_FINISH_NOW");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            // The cast narrows the GSObject reply to GSData, which the response wrapper's
            // constructor takes.
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAP_FINISH_NOW SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {unitId:"", posX:0, posY:0}
		/// </summary>
		public LogChallengeEventRequest_MAP_FINISH_NOW Set_EVENT_DATA(string value)
		{
			// In this class EVENT_DATA goes in through AddString, so the unit id and coordinates
			// must be passed as one string, not as a GSData object.
			request.AddString("EVENT_DATA", value);
			return this;
		}

	}
}
