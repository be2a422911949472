/*
 * Builds typed GameSparks requests that log named custom events, pairing each event key with one
 * class for a plain log-event call and one for a challenge-scoped call. Each constructor picks the
 * service request name and fixes the "eventKey" attribute. The chainable setters write further
 * attributes into the same inherited request data and return the instance, so every value must be
 * set before the request goes out. BuildResponse turns the raw reply into the matching typed
 * response object.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests{
	
	/// <summary>
	/// Sends the "LogEventRequest" call for the PVP_CLEAN_BATTLE key and has no setters of its own,
	/// so its payload holds only the event key.
	/// </summary>
	public class LogEventRequest_PVP_CLEAN_BATTLE : GSTypedRequest<LogEventRequest_PVP_CLEAN_BATTLE, LogEventResponse>
	{
		/// <summary>
		/// The base constructor's argument picks the service call, and the constructor body fixes
		/// the key, so a caller cannot send this class under any other event.
		/// </summary>
		public LogEventRequest_PVP_CLEAN_BATTLE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PVP_CLEAN_BATTLE");
		}
		
		/// <summary>
		/// Casts the raw reply to GSData and wraps it in LogEventResponse, which is the response
		/// type named in the base class's second type argument.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}

	/// <summary>
	/// Has the same event key as the class above but is sent as "LogChallengeEventRequest" and
	/// replies with a LogChallengeEventResponse, so the event is tied to one challenge.
	/// </summary>
	public class LogChallengeEventRequest_PVP_CLEAN_BATTLE : GSTypedRequest<LogChallengeEventRequest_PVP_CLEAN_BATTLE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PVP_CLEAN_BATTLE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PVP_CLEAN_BATTLE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Stores the id under "challengeInstanceId" and returns this, so it chains with other
		/// setters, e.g. new
		/// LogChallengeEventRequest_PVP_CLEAN_BATTLE().SetChallengeInstanceId("c1") carries
		/// eventKey "PVP_CLEAN_BATTLE" and challengeInstanceId "c1".
		/// </summary>
		public LogChallengeEventRequest_PVP_CLEAN_BATTLE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}	

	public class LogEventRequest_PVP_EVENT : GSTypedRequest<LogEventRequest_PVP_EVENT, LogEventResponse>
	{
		public LogEventRequest_PVP_EVENT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PVP_EVENT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// For this key, EVENT_DATA is written with AddString, so structured data has to be
		/// serialized into text by the caller first.
		/// </summary>
		public LogEventRequest_PVP_EVENT Set_EVENT_DATA(string value)
		{
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_PVP_EVENT : GSTypedRequest<LogChallengeEventRequest_PVP_EVENT, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PVP_EVENT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PVP_EVENT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Each challenge class has its own copy of this setter, typed to return its own class so
		/// chained calls keep access to that class's setters.
		/// </summary>
		public LogChallengeEventRequest_PVP_EVENT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Writes the same string-typed EVENT_DATA attribute as the non-challenge PVP_EVENT class.
		/// </summary>
		public LogChallengeEventRequest_PVP_EVENT Set_EVENT_DATA(string value)
		{
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}	

	/// <summary>
	/// Like PVP_CLEAN_BATTLE, the PVP_MATCH key carries no attributes beyond the event key.
	/// </summary>
	public class LogEventRequest_PVP_MATCH : GSTypedRequest<LogEventRequest_PVP_MATCH, LogEventResponse>
	{
		public LogEventRequest_PVP_MATCH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PVP_MATCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}

	/// <summary>
	/// Its only added attribute is the challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_PVP_MATCH : GSTypedRequest<LogChallengeEventRequest_PVP_MATCH, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PVP_MATCH() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PVP_MATCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_PVP_MATCH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}	

	public class LogEventRequest_PVP_END : GSTypedRequest<LogEventRequest_PVP_END, LogEventResponse>
	{
		public LogEventRequest_PVP_END() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PVP_END");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Uses AddObject, so the whole GSData is nested under "endData" as an object, not
		/// flattened into separate top-level attributes.
		/// </summary>
		public LogEventRequest_PVP_END Set_endData(GSData value)
		{
			request.AddObject("endData", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_PVP_END : GSTypedRequest<LogChallengeEventRequest_PVP_END, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PVP_END() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PVP_END");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_PVP_END SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Takes the same GSData object as the non-challenge PVP_END class and nests it under
		/// "endData".
		/// </summary>
		public LogChallengeEventRequest_PVP_END Set_endData(GSData value)
		{
			request.AddObject("endData", value);
			return this;
		}
	}	

	public class LogEventRequest_PVP_START : GSTypedRequest<LogEventRequest_PVP_START, LogEventResponse>
	{
		public LogEventRequest_PVP_START() : base("LogEventRequest")
		{
			request.AddString("eventKey", "PVP_START");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Mirrors Set_endData for the PVP_START key, nesting the given GSData under "startData".
		/// </summary>
		public LogEventRequest_PVP_START Set_startData(GSData value)
		{
			request.AddObject("startData", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_PVP_START : GSTypedRequest<LogChallengeEventRequest_PVP_START, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PVP_START() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PVP_START");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_PVP_START SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Nests the GSData under "startData", next to the challenge id set by
		/// SetChallengeInstanceId.
		/// </summary>
		public LogChallengeEventRequest_PVP_START Set_startData(GSData value)
		{
			request.AddObject("startData", value);
			return this;
		}
	}	

	/// <summary>
	/// Carries three separate attributes instead of one data blob, e.g.
	/// .Set_TROPHIES(1200).Set_COUNTRY("DE").Set_PLAYER_ID("p7") yields eventKey "RANK_UPDATE",
	/// TROPHIES 1200, COUNTRY "DE" and PLAYER_ID "p7".
	/// </summary>
	public class LogEventRequest_RANK_UPDATE : GSTypedRequest<LogEventRequest_RANK_UPDATE, LogEventResponse>
	{
		public LogEventRequest_RANK_UPDATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RANK_UPDATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Takes a long and writes it with AddNumber, so the trophy count goes out as a number, not
		/// text.
		/// </summary>
		public LogEventRequest_RANK_UPDATE Set_TROPHIES(long value)
		{
			request.AddNumber("TROPHIES", value);
			return this;
		}

		public LogEventRequest_RANK_UPDATE Set_COUNTRY(string value)
		{
			request.AddString("COUNTRY", value);
			return this;
		}

		/// <summary>
		/// The player id goes out as an ordinary attribute value set by the caller.
		/// </summary>
		public LogEventRequest_RANK_UPDATE Set_PLAYER_ID(string value)
		{
			request.AddString("PLAYER_ID", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_RANK_UPDATE : GSTypedRequest<LogChallengeEventRequest_RANK_UPDATE, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RANK_UPDATE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RANK_UPDATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_RANK_UPDATE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Same numeric TROPHIES attribute as the non-challenge class, written with AddNumber.
		/// </summary>
		public LogChallengeEventRequest_RANK_UPDATE Set_TROPHIES(long value)
		{
			request.AddNumber("TROPHIES", value);
			return this;
		}

		public LogChallengeEventRequest_RANK_UPDATE Set_COUNTRY(string value)
		{
			request.AddString("COUNTRY", value);
			return this;
		}

		public LogChallengeEventRequest_RANK_UPDATE Set_PLAYER_ID(string value)
		{
			request.AddString("PLAYER_ID", value);
			return this;
		}
	}	

	public class LogEventRequest_RELOAD_WEAPON : GSTypedRequest<LogEventRequest_RELOAD_WEAPON, LogEventResponse>
	{
		public LogEventRequest_RELOAD_WEAPON() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RELOAD_WEAPON");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// This key reuses the attribute name EVENT_DATA but takes a GSData written with AddObject,
		/// unlike PVP_EVENT and RESOURCE_BOOST, whose EVENT_DATA is a string.
		/// </summary>
		public LogEventRequest_RELOAD_WEAPON Set_EVENT_DATA(GSData value)
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_RELOAD_WEAPON : GSTypedRequest<LogChallengeEventRequest_RELOAD_WEAPON, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RELOAD_WEAPON() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RELOAD_WEAPON");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_RELOAD_WEAPON SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Takes a GSData here too, so the challenge and non-challenge forms of RELOAD_WEAPON send
		/// the same object shape.
		/// </summary>
		public LogChallengeEventRequest_RELOAD_WEAPON Set_EVENT_DATA(GSData value)
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}	

	public class LogEventRequest_REMOVE_DONATED_HERO : GSTypedRequest<LogEventRequest_REMOVE_DONATED_HERO, LogEventResponse>
	{
		public LogEventRequest_REMOVE_DONATED_HERO() : base("LogEventRequest")
		{
			request.AddString("eventKey", "REMOVE_DONATED_HERO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Like RELOAD_WEAPON, sends EVENT_DATA as a nested object.
		/// </summary>
		public LogEventRequest_REMOVE_DONATED_HERO Set_EVENT_DATA(GSData value)
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_REMOVE_DONATED_HERO : GSTypedRequest<LogChallengeEventRequest_REMOVE_DONATED_HERO, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_REMOVE_DONATED_HERO() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "REMOVE_DONATED_HERO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_REMOVE_DONATED_HERO SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Sends the same nested EVENT_DATA object as the non-challenge REMOVE_DONATED_HERO class,
		/// together with the challenge id.
		/// </summary>
		public LogChallengeEventRequest_REMOVE_DONATED_HERO Set_EVENT_DATA(GSData value)
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}	

	public class LogEventRequest_RESOURCE_BOOST : GSTypedRequest<LogEventRequest_RESOURCE_BOOST, LogEventResponse>
	{
		public LogEventRequest_RESOURCE_BOOST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "RESOURCE_BOOST");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Here EVENT_DATA goes back to a string, so for this key the caller passes text, not a
		/// GSData.
		/// </summary>
		public LogEventRequest_RESOURCE_BOOST Set_EVENT_DATA(string value)
		{
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}

	public class LogChallengeEventRequest_RESOURCE_BOOST : GSTypedRequest<LogChallengeEventRequest_RESOURCE_BOOST, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_RESOURCE_BOOST() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "RESOURCE_BOOST");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_RESOURCE_BOOST SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Keeps the string form of EVENT_DATA used by the non-challenge RESOURCE_BOOST class.
		/// </summary>
		public LogChallengeEventRequest_RESOURCE_BOOST Set_EVENT_DATA(string value)
		{
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}	

	/// <summary>
	/// The TEST key sends nothing but the event key and uses the same response wrapping as the
	/// other log-event classes.
	/// </summary>
	public class LogEventRequest_TEST : GSTypedRequest<LogEventRequest_TEST, LogEventResponse>
	{
		public LogEventRequest_TEST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "TEST");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}

	public class LogChallengeEventRequest_TEST : GSTypedRequest<LogChallengeEventRequest_TEST, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_TEST() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "TEST");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// The only attribute this class adds beyond the event key.
		/// </summary>
		public LogChallengeEventRequest_TEST SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}	

}
