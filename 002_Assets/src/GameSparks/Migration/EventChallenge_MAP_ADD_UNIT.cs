/*
 * Builds a challenge log-event call fixed to MAP_ADD_UNIT. A challenge instance id and a UNIT_DATA
 * value are set through chained setters, and BuildResponse wraps the reply as a
 * LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_MAP_ADD_UNIT : GSTypedRequest<LogChallengeEventRequest_MAP_ADD_UNIT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_MAP_ADD_UNIT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "MAP_ADD_UNIT");
		}
	
		protected override GSTypedResponse BuildResponse(GSObject response)
        {
            return new LogChallengeEventResponse((GSData)response);
        }

		/// <summary>
		/// Id of the challenge the event is linked to
		/// </summary>
		public LogChallengeEventRequest_MAP_ADD_UNIT SetChallengeInstanceId(string challengeInstanceId)
		{
			// The setter writes to the challengeInstanceId key and returns this, so it can sit
			// anywhere in the call chain.
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// {unitName:"", unitLevel:0, posX:1, posY:1}
		/// </summary>
		public LogChallengeEventRequest_MAP_ADD_UNIT Set_UNIT_DATA(string value)
		{
			// UNIT_DATA is added as a string, not an object, so the unit name, level and position
			// described above reach the server as a single text value.
			request.AddString("UNIT_DATA", value);
			return this;
		}

	}
}
