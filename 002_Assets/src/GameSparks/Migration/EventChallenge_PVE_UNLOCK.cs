/*
 * Builds a challenge log-event call fixed to PVE_UNLOCK. A challenge instance id and an EVENT_DATA
 * value are set through chained setters, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_PVE_UNLOCK : GSTypedRequest<LogChallengeEventRequest_PVE_UNLOCK, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PVE_UNLOCK() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PVE_UNLOCK");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_PVE_UNLOCK SetChallengeInstanceId(string challengeInstanceId)
		{
			// Returns this so the id can be chained with the EVENT_DATA setter.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {pveId:""}
		/// </summary>
		public LogChallengeEventRequest_PVE_UNLOCK Set_EVENT_DATA(string value)
		{
			// EVENT_DATA goes in through AddString, so the id to unlock is sent as a single text
			// value rather than an object.
			request.AddString("EVENT_DATA", value);
			return this;
		}

	}
}
