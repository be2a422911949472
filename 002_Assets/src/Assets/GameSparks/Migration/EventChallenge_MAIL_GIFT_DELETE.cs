/*
 * Builds a challenge log-event call fixed to MAIL_GIFT_DELETE that carries a challenge instance id
 * and an EVENT_DATA object, both set through chained setters. BuildResponse casts the reply to
 * GSData and wraps it as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAIL_GIFT_DELETE : GSTypedRequest<LogChallengeEventRequest_MAIL_GIFT_DELETE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAIL_GIFT_DELETE() : base("LogChallengeEventRequest")
		{
			// The key is added inside the constructor, after the base has set up the request data,
			// so every instance carries it and callers never supply it.
			request.AddString("eventKey", "MAIL_GIFT_DELETE");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAIL_GIFT_DELETE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// { mailID:"", spend:{}, gain:{} }
		/// </summary>
		public LogChallengeEventRequest_MAIL_GIFT_DELETE Set_EVENT_DATA(GSData value)
		{
			// AddObject is used rather than AddString, so the mail id and the spend and gain maps
			// reach the server as nested data, not as text.
			request.AddObject("EVENT_DATA", value);
			return this;
		}

	}
}
