/*
 * Builds a GameSparks challenge log-event call whose eventKey is always MAIL_GET. The constructor
 * fills in the request data, a chained setter can add the challenge instance id, and BuildResponse
 * wraps the raw reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAIL_GET : GSTypedRequest<LogChallengeEventRequest_MAIL_GET, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAIL_GET() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAIL_GET");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAIL_GET SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning the same instance lets the id be set inline, right after construction and
			// before sending.
			return this;
		}

	}
}
