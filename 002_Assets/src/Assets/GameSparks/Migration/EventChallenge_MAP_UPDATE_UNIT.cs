/*
 * Builds a challenge log-event call fixed to MAP_UPDATE_UNIT. It carries a challenge instance id
 * and an EVENT_DATA object, and BuildResponse wraps the reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAP_UPDATE_UNIT : GSTypedRequest<LogChallengeEventRequest_MAP_UPDATE_UNIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAP_UPDATE_UNIT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAP_UPDATE_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAP_UPDATE_UNIT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// No shape is given for EVENT_DATA here. Whatever GSData the caller builds is attached
		/// under that key as a nested object, and the method returns this for chaining.
		/// </summary>
		public LogChallengeEventRequest_MAP_UPDATE_UNIT Set_EVENT_DATA(GSData value)
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}

	}
}
