/*
 * Builds a challenge log-event call fixed to MAP_MOVE_UNIT. A challenge instance id and a
 * MOVED_UNIT_DATA value are added through chained setters, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAP_MOVE_UNIT : GSTypedRequest<LogChallengeEventRequest_MAP_MOVE_UNIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAP_MOVE_UNIT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAP_MOVE_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAP_MOVE_UNIT SetChallengeInstanceId(string challengeInstanceId)
		{
			// Writes the challengeInstanceId key and returns the same instance for chaining.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {_id:'yourObjectId',posX:'0', posY:'0'}
		/// </summary>
		public LogChallengeEventRequest_MAP_MOVE_UNIT Set_MOVED_UNIT_DATA(string value)
		{
			// The moved-unit description is sent as a single string through AddString, so the
			// object id and the new position must be combined into text by the caller.
			request.AddString("MOVED_UNIT_DATA", value);
			return this;
		}

	}
}
