/*
 * Builds a challenge log-event call fixed to MAP_VISIT_PLAYER. A challenge instance id and an
 * EVENT_DATA object are set through chained setters, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAP_VISIT_PLAYER : GSTypedRequest<LogChallengeEventRequest_MAP_VISIT_PLAYER, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAP_VISIT_PLAYER() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAP_VISIT_PLAYER");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            // The raw reply is cast to GSData to match the response wrapper's constructor.
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAP_VISIT_PLAYER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// { gain : {}, userId : "" }
		/// </summary>
		public LogChallengeEventRequest_MAP_VISIT_PLAYER Set_EVENT_DATA(GSData value)
		{
			// EVENT_DATA is attached as an object, so the gain map and the visited user id stay
			// nested fields rather than text.
			request.AddObject("EVENT_DATA", value);
			return this;
		}

	}
}
