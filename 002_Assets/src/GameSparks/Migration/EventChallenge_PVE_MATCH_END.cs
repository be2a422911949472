/*
 * Builds a challenge log-event call fixed to PVE_MATCH_END. A challenge instance id and an
 * EVENT_DATA value are added through chained setters, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_PVE_MATCH_END : GSTypedRequest<LogChallengeEventRequest_PVE_MATCH_END, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PVE_MATCH_END() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PVE_MATCH_END");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            // The cast narrows the reply to GSData, which the response wrapper's constructor
            // takes.
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_PVE_MATCH_END SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {forceId:"xxxxxxxx", result:False}
		/// </summary>
		public LogChallengeEventRequest_PVE_MATCH_END Set_EVENT_DATA(string value)
		{
			// Unlike the object-based events, EVENT_DATA here is a string, so the force id and the
			// result must be passed together as text.
			request.AddString("EVENT_DATA", value);
			return this;
		}

	}
}
