/*
 * Builds a challenge log-event call fixed to MISSION_UPDATE. A challenge instance id and an
 * EVENT_DATA object are chained onto the request, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MISSION_UPDATE : GSTypedRequest<LogChallengeEventRequest_MISSION_UPDATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MISSION_UPDATE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MISSION_UPDATE");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MISSION_UPDATE SetChallengeInstanceId(string challengeInstanceId)
		{
			// Returns this so the id and the mission data can be set in one expression.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {mission:{},subscriberCode:"vip"}
		/// </summary>
		public LogChallengeEventRequest_MISSION_UPDATE Set_EVENT_DATA(GSData value)
		{
			// The mission object and subscriber code go in as one nested GSData under EVENT_DATA,
			// so their structure is kept.
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
