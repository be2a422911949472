/*
 * Builds a challenge log-event call fixed to MAIL_SEND, with a challenge instance id and an
 * EVENT_DATA object added through chained setters. The reply comes back through BuildResponse,
 * wrapped as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAIL_SEND : GSTypedRequest<LogChallengeEventRequest_MAIL_SEND, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAIL_SEND() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAIL_SEND");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAIL_SEND SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Each setter returns this, so the id and EVENT_DATA can be set in one chained
			// expression. They write different keys, so the order of the calls does not matter.
			return this;
		}

		/// <summary>
		/// { mailId:"", spend:{},gain:{} }
		/// </summary>
		public LogChallengeEventRequest_MAIL_SEND Set_EVENT_DATA(GSData value)
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}

	}
}
