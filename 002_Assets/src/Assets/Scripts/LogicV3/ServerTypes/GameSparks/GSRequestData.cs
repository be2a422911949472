/*
 * Builds typed GameSparks event requests, one class per event key, so callers can send a named
 * game event without spelling out its key. Each class passes either the plain or the challenge log
 * request type name to its base constructor, writes a fixed eventKey into the request data when
 * constructed, and offers setters that add more attributes and return the same instance so calls
 * can be chained. Challenge variants can also carry a challengeInstanceId. BuildResponse wraps the
 * raw reply in the typed response named by the class's second generic argument.
 */
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge-scoped request for the ENQUEUE_TROOP key, and the only class here for that key.
	/// Its payload is a string under ENQUEUE_TROOP_DATA rather than the EVENT_DATA attribute that
	/// most classes here use.
	/// </summary>
	public class LogChallengeEventRequest_ENQUEUE_TROOP : GSTypedRequest<LogChallengeEventRequest_ENQUEUE_TROOP,LogChallengeEventResponse>
	{
		/// <summary>
		/// The type name given to the base constructor selects challenge-event logging, and the
		/// body adds the eventKey attribute. Every instance therefore holds its key before any
		/// setter runs, and callers never supply it.
		/// </summary>
		public LogChallengeEventRequest_ENQUEUE_TROOP() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "ENQUEUE_TROOP");
		}
		
		/// <summary>
		/// Overrides the base hook that turns the server's reply into a typed result. The reply is
		/// treated as GSData and wrapped in LogChallengeEventResponse, the response type named in
		/// the second generic argument.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds the challenge instance identifier as a string attribute and returns this. For
		/// example, new
		/// LogChallengeEventRequest_ENQUEUE_TROOP().SetChallengeInstanceId(id).Set_ENQUEUE_TROOP_DATA(s)
		/// leaves the request holding three attributes: eventKey, challengeInstanceId and
		/// ENQUEUE_TROOP_DATA.
		/// </summary>
		public LogChallengeEventRequest_ENQUEUE_TROOP SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Stores the value as one string, so any structure it has must be encoded by the caller
		/// before it is passed in.
		/// </summary>
		public LogChallengeEventRequest_ENQUEUE_TROOP Set_ENQUEUE_TROOP_DATA( string value )
		{
			request.AddString("ENQUEUE_TROOP_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain-log request for FINISH_TROOP. It has no challengeInstanceId setter, and its payload
	/// goes under unitData instead of EVENT_DATA.
	/// </summary>
	public class LogEventRequest_FINISH_TROOP : GSTypedRequest<LogEventRequest_FINISH_TROOP,LogEventResponse>
	{
		public LogEventRequest_FINISH_TROOP() : base("LogEventRequest")
		{
			request.AddString("eventKey", "FINISH_TROOP");
		}
		
		/// <summary>
		/// Plain variants wrap the reply in LogEventResponse, which matches the second generic
		/// argument of the class.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds the GSData as a nested object, not a string. The request then carries structured
		/// fields under unitData that need no encoding step.
		/// </summary>
		public LogEventRequest_FINISH_TROOP Set_unitData( GSData value )
		{
			request.AddObject("unitData", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge counterpart of the FINISH_TROOP request. It uses the same unitData payload key but
	/// is built on LogChallengeEventRequest and answered with LogChallengeEventResponse.
	/// </summary>
	public class LogChallengeEventRequest_FINISH_TROOP : GSTypedRequest<LogChallengeEventRequest_FINISH_TROOP,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FINISH_TROOP() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FINISH_TROOP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// Same chaining setter as in the other challenge classes; it returns this so the payload
		/// setter can follow in the same expression.
		/// </summary>
		public LogChallengeEventRequest_FINISH_TROOP SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_FINISH_TROOP Set_unitData( GSData value )
		{
			request.AddObject("unitData", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// FINISH_TROOP_NOW sends EVENT_DATA as a string, while most other keys here send EVENT_DATA as
	/// a GSData object. The same attribute name therefore carries a different kind of value
	/// depending on the event key.
	/// </summary>
	public class LogEventRequest_FINISH_TROOP_NOW : GSTypedRequest<LogEventRequest_FINISH_TROOP_NOW,LogEventResponse>
	{
		public LogEventRequest_FINISH_TROOP_NOW() : base("LogEventRequest")
		{
			request.AddString("eventKey", "FINISH_TROOP_NOW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds EVENT_DATA through AddString, so a caller holding structured data has to turn it
		/// into a string before calling this.
		/// </summary>
		public LogEventRequest_FINISH_TROOP_NOW Set_EVENT_DATA( string value )
		{
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of FINISH_TROOP_NOW. Like its plain twin, it takes EVENT_DATA as a string
	/// rather than an object.
	/// </summary>
	public class LogChallengeEventRequest_FINISH_TROOP_NOW : GSTypedRequest<LogChallengeEventRequest_FINISH_TROOP_NOW,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FINISH_TROOP_NOW() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FINISH_TROOP_NOW");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_FINISH_TROOP_NOW SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_FINISH_TROOP_NOW Set_EVENT_DATA( string value )
		{
			request.AddString("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// BATTLE_REPLAY starts the common pattern used by most of the remaining keys: a plain class
	/// and a challenge class, each with one setter that adds an EVENT_DATA object.
	/// </summary>
	public class LogEventRequest_BATTLE_REPLAY : GSTypedRequest<LogEventRequest_BATTLE_REPLAY,LogEventResponse>
	{
		public LogEventRequest_BATTLE_REPLAY() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BATTLE_REPLAY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds the GSData under EVENT_DATA with AddObject. The plain variant has no challenge
		/// identifier, so the event key and this payload are all it can carry.
		/// </summary>
		public LogEventRequest_BATTLE_REPLAY Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of BATTLE_REPLAY. It differs from the plain class only in the base request
	/// type, the response wrapper and the extra challengeInstanceId setter.
	/// </summary>
	public class LogChallengeEventRequest_BATTLE_REPLAY : GSTypedRequest<LogChallengeEventRequest_BATTLE_REPLAY,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BATTLE_REPLAY() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BATTLE_REPLAY");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_BATTLE_REPLAY SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_BATTLE_REPLAY Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the BUY_NECTAR key; its payload is a GSData object under EVENT_DATA.
	/// </summary>
	public class LogEventRequest_BUY_NECTAR : GSTypedRequest<LogEventRequest_BUY_NECTAR,LogEventResponse>
	{
		public LogEventRequest_BUY_NECTAR() : base("LogEventRequest")
		{
			request.AddString("eventKey", "BUY_NECTAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_BUY_NECTAR Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge request for BUY_NECTAR. Chaining SetChallengeInstanceId and Set_EVENT_DATA gives
	/// eventKey, challengeInstanceId and EVENT_DATA in the request data.
	/// </summary>
	public class LogChallengeEventRequest_BUY_NECTAR : GSTypedRequest<LogChallengeEventRequest_BUY_NECTAR,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_BUY_NECTAR() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "BUY_NECTAR");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_BUY_NECTAR SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_BUY_NECTAR Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CHAT_GET key, which takes a GSData payload even though the key names a
	/// read.
	/// </summary>
	public class LogEventRequest_CHAT_GET : GSTypedRequest<LogEventRequest_CHAT_GET,LogEventResponse>
	{
		public LogEventRequest_CHAT_GET() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CHAT_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CHAT_GET Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CHAT_GET, built on LogChallengeEventRequest.
	/// </summary>
	public class LogChallengeEventRequest_CHAT_GET : GSTypedRequest<LogChallengeEventRequest_CHAT_GET,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CHAT_GET() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CHAT_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CHAT_GET SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CHAT_GET Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CHAT_POST key, carrying an EVENT_DATA object.
	/// </summary>
	public class LogEventRequest_CHAT_POST : GSTypedRequest<LogEventRequest_CHAT_POST,LogEventResponse>
	{
		public LogEventRequest_CHAT_POST() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CHAT_POST");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CHAT_POST Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CHAT_POST.
	/// </summary>
	public class LogChallengeEventRequest_CHAT_POST : GSTypedRequest<LogChallengeEventRequest_CHAT_POST,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CHAT_POST() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CHAT_POST");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CHAT_POST SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CHAT_POST Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// CHEATER has no payload setter, so the fixed key written by the constructor is the whole of
	/// what this request carries.
	/// </summary>
	public class LogEventRequest_CHEATER : GSTypedRequest<LogEventRequest_CHEATER,LogEventResponse>
	{
		public LogEventRequest_CHEATER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CHEATER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CHEATER; apart from the key, only challengeInstanceId can be attached.
	/// </summary>
	public class LogChallengeEventRequest_CHEATER : GSTypedRequest<LogChallengeEventRequest_CHEATER,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CHEATER() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CHEATER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CHEATER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CLAN_CREATE key; any details go in the EVENT_DATA object.
	/// </summary>
	public class LogEventRequest_CLAN_CREATE : GSTypedRequest<LogEventRequest_CLAN_CREATE,LogEventResponse>
	{
		public LogEventRequest_CLAN_CREATE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_CREATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CLAN_CREATE Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_CREATE.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_CREATE : GSTypedRequest<LogChallengeEventRequest_CLAN_CREATE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_CREATE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_CREATE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_CREATE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CLAN_CREATE Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CLAN_DONATE_HERO key with an EVENT_DATA object payload.
	/// </summary>
	public class LogEventRequest_CLAN_DONATE_HERO : GSTypedRequest<LogEventRequest_CLAN_DONATE_HERO,LogEventResponse>
	{
		public LogEventRequest_CLAN_DONATE_HERO() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_DONATE_HERO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CLAN_DONATE_HERO Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_DONATE_HERO.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_DONATE_HERO : GSTypedRequest<LogChallengeEventRequest_CLAN_DONATE_HERO,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_DONATE_HERO() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_DONATE_HERO");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_DONATE_HERO SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CLAN_DONATE_HERO Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CLAN_DROP key with an EVENT_DATA object payload.
	/// </summary>
	public class LogEventRequest_CLAN_DROP : GSTypedRequest<LogEventRequest_CLAN_DROP,LogEventResponse>
	{
		public LogEventRequest_CLAN_DROP() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_DROP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CLAN_DROP Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_DROP.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_DROP : GSTypedRequest<LogChallengeEventRequest_CLAN_DROP,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_DROP() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_DROP");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_DROP SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CLAN_DROP Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CLAN_EDIT key with an EVENT_DATA object payload.
	/// </summary>
	public class LogEventRequest_CLAN_EDIT : GSTypedRequest<LogEventRequest_CLAN_EDIT,LogEventResponse>
	{
		public LogEventRequest_CLAN_EDIT() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_EDIT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CLAN_EDIT Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_EDIT.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_EDIT : GSTypedRequest<LogChallengeEventRequest_CLAN_EDIT,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_EDIT() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_EDIT");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_EDIT SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CLAN_EDIT Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// CLAN_GET_MESSAGES offers no payload setter, so only the event key is sent.
	/// </summary>
	public class LogEventRequest_CLAN_GET_MESSAGES : GSTypedRequest<LogEventRequest_CLAN_GET_MESSAGES,LogEventResponse>
	{
		public LogEventRequest_CLAN_GET_MESSAGES() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_GET_MESSAGES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_GET_MESSAGES; challengeInstanceId is the only attribute a caller
	/// can add.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_GET_MESSAGES : GSTypedRequest<LogChallengeEventRequest_CLAN_GET_MESSAGES,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_GET_MESSAGES() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_GET_MESSAGES");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_GET_MESSAGES SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CLAN_KICK_PLAYER key; the EVENT_DATA object is the only place a caller
	/// can put details.
	/// </summary>
	public class LogEventRequest_CLAN_KICK_PLAYER : GSTypedRequest<LogEventRequest_CLAN_KICK_PLAYER,LogEventResponse>
	{
		public LogEventRequest_CLAN_KICK_PLAYER() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_KICK_PLAYER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CLAN_KICK_PLAYER Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_KICK_PLAYER.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_KICK_PLAYER : GSTypedRequest<LogChallengeEventRequest_CLAN_KICK_PLAYER,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_KICK_PLAYER() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_KICK_PLAYER");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_KICK_PLAYER SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CLAN_KICK_PLAYER Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CLAN_MAIL_ALL key with an EVENT_DATA object payload.
	/// </summary>
	public class LogEventRequest_CLAN_MAIL_ALL : GSTypedRequest<LogEventRequest_CLAN_MAIL_ALL,LogEventResponse>
	{
		public LogEventRequest_CLAN_MAIL_ALL() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_MAIL_ALL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CLAN_MAIL_ALL Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_MAIL_ALL.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_MAIL_ALL : GSTypedRequest<LogChallengeEventRequest_CLAN_MAIL_ALL,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_MAIL_ALL() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_MAIL_ALL");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_MAIL_ALL SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CLAN_MAIL_ALL Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CLAN_SEARCH key with an EVENT_DATA object payload.
	/// </summary>
	public class LogEventRequest_CLAN_SEARCH : GSTypedRequest<LogEventRequest_CLAN_SEARCH,LogEventResponse>
	{
		public LogEventRequest_CLAN_SEARCH() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_SEARCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CLAN_SEARCH Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_SEARCH.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_SEARCH : GSTypedRequest<LogChallengeEventRequest_CLAN_SEARCH,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_SEARCH() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_SEARCH");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_SEARCH SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CLAN_SEARCH Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Plain request for the CLAN_SEND_MESSAGE key with an EVENT_DATA object payload.
	/// </summary>
	public class LogEventRequest_CLAN_SEND_MESSAGE : GSTypedRequest<LogEventRequest_CLAN_SEND_MESSAGE,LogEventResponse>
	{
		public LogEventRequest_CLAN_SEND_MESSAGE() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLAN_SEND_MESSAGE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_CLAN_SEND_MESSAGE Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLAN_SEND_MESSAGE.
	/// </summary>
	public class LogChallengeEventRequest_CLAN_SEND_MESSAGE : GSTypedRequest<LogChallengeEventRequest_CLAN_SEND_MESSAGE,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLAN_SEND_MESSAGE() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLAN_SEND_MESSAGE");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLAN_SEND_MESSAGE SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_CLAN_SEND_MESSAGE Set_EVENT_DATA( GSData value )
		{
			request.AddObject("EVENT_DATA", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Note the plural CLANS_GET key, which is a separate string from the CLAN_ keys above. Like
	/// CHEATER, it carries no payload.
	/// </summary>
	public class LogEventRequest_CLANS_GET : GSTypedRequest<LogEventRequest_CLANS_GET,LogEventResponse>
	{
		public LogEventRequest_CLANS_GET() : base("LogEventRequest")
		{
			request.AddString("eventKey", "CLANS_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of CLANS_GET, with only the challenge identifier as an extra attribute.
	/// </summary>
	public class LogChallengeEventRequest_CLANS_GET : GSTypedRequest<LogChallengeEventRequest_CLANS_GET,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_CLANS_GET() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "CLANS_GET");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_CLANS_GET SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// FlagSet uses a mixed-case event key, and its payload attribute is EventData, not EVENT_DATA.
	/// String keys compare exactly, so these are separate attributes from the upper-case ones used
	/// by other classes.
	/// </summary>
	public class LogEventRequest_FlagSet : GSTypedRequest<LogEventRequest_FlagSet,LogEventResponse>
	{
		public LogEventRequest_FlagSet() : base("LogEventRequest")
		{
			request.AddString("eventKey", "FlagSet");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		/// <summary>
		/// Adds the GSData under the mixed-case EventData name. Renaming it to match the other
		/// setters would change the attribute the request sends.
		/// </summary>
		public LogEventRequest_FlagSet Set_EventData( GSData value )
		{
			request.AddObject("EventData", value);
			return this;
		}
	}
}
namespace GameSparks.Api.Requests{
	/// <summary>
	/// Challenge variant of FlagSet, keeping the same mixed-case eventKey and EventData attribute
	/// as its plain twin.
	/// </summary>
	public class LogChallengeEventRequest_FlagSet : GSTypedRequest<LogChallengeEventRequest_FlagSet,LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_FlagSet() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "FlagSet");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		public LogChallengeEventRequest_FlagSet SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Adds the payload object under EventData, the same attribute name the plain FlagSet
		/// request uses.
		/// </summary>
		public LogChallengeEventRequest_FlagSet Set_EventData( GSData value )
		{
			request.AddObject("EventData", value);
			return this;
		}
	}
}
