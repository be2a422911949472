/*
 * Builds a challenge log-event call fixed to MAIL_GIFT_DELETE_MULTIPLE. The caller chains the
 * challenge instance id and an EVENT_DATA object onto the request before sending it, and
 * BuildResponse turns the reply into a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAIL_GIFT_DELETE_MULTIPLE : GSTypedRequest<LogChallengeEventRequest_MAIL_GIFT_DELETE_MULTIPLE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAIL_GIFT_DELETE_MULTIPLE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAIL_GIFT_DELETE_MULTIPLE");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            // The cast narrows the raw GSObject to the GSData type that the response wrapper's
            // constructor takes.
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAIL_GIFT_DELETE_MULTIPLE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// { mailIDs:[], spend:{}, gain:{} }
		/// </summary>
		public LogChallengeEventRequest_MAIL_GIFT_DELETE_MULTIPLE Set_EVENT_DATA(GSData value)
		{
			// The whole GSData is attached under EVENT_DATA, so an array of several mail ids can
			// travel inside this single object in one request.
			request.AddObject("EVENT_DATA", value);
			return this;
		}

	}
}
