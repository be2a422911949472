/*
 * Builds a challenge log-event call fixed to SYNC_DATA. Beyond the key, the only attribute is the
 * challenge instance id, set through a chained setter, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_SYNC_DATA : GSTypedRequest<LogChallengeEventRequest_SYNC_DATA, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_SYNC_DATA() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "SYNC_DATA");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_SYNC_DATA SetChallengeInstanceId(string challengeInstanceId)
		{
			// The id is the only data the caller supplies for this event.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
