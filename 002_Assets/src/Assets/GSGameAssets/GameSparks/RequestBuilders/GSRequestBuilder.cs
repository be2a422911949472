/*
 * Typed request builders for a set of server events, one pair per event key: a LogEventRequest_
 * class built on the "LogEventRequest" type and a LogChallengeEventRequest_ class built on
 * "LogChallengeEventRequest". Each constructor passes that type name to the GSTypedRequest base
 * and then writes the event key under "eventKey" into the inherited request data, so a new
 * instance names its event before any setter runs. Optional setters add more fields (EVENT_DATA as
 * an object or a string, BUILD_INFO, MESSAGE_ID, and challengeInstanceId on challenge classes) and
 * return the same instance so calls chain. BuildResponse casts the incoming GSObject to GSData and
 * wraps it in the matching typed response.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Platform;


namespace GameSparks.Api.Requests{
/// <summary>
/// GACHA_DAILY request with no setters. The event key written by the constructor is its whole
/// payload, so callers construct it and send it unchanged.
/// </summary>
public class LogEventRequest_GACHA_DAILY : GSTypedRequest<LogEventRequest_GACHA_DAILY, LogEventResponse>
{
	/// <summary>
	/// The string given to base picks the request type, and the AddString that follows runs only
	/// after the base constructor has finished, which is why the inherited request object can be
	/// used here.
	/// </summary>
	public LogEventRequest_GACHA_DAILY() : base("LogEventRequest")
	{
		request.AddString("eventKey", "GACHA_DAILY");
	}
	
	/// <summary>
	/// The explicit cast throws InvalidCastException if the object passed in is a GSObject that is
	/// not a GSData, so LogEventResponse is only constructed from GSData.
	/// </summary>
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge counterpart of the daily gacha request. Its only optional field is the challenge
/// instance id, and it has no EVENT_DATA setter.
/// </summary>
public class LogChallengeEventRequest_GACHA_DAILY : GSTypedRequest<LogChallengeEventRequest_GACHA_DAILY, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_GACHA_DAILY() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "GACHA_DAILY");
	}

	/// <summary>
	/// Same cast rule as the plain variant, but the data is wrapped as a LogChallengeEventResponse
	/// to match the second type argument of the base class.
	/// </summary>
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	/// <summary>
	/// Stores the id under challengeInstanceId and returns this object so it can sit inside a call
	/// chain. A repeated call passes the same key to AddString again, and which value survives
	/// depends on how the request data handles a repeated key.
	/// </summary>
	public LogChallengeEventRequest_GACHA_DAILY SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Exchange request. Unlike the daily and premium gacha classes, it accepts a structured EVENT_DATA
/// payload.
/// </summary>
public class LogEventRequest_GACHA_EXCHANGE : GSTypedRequest<LogEventRequest_GACHA_EXCHANGE, LogEventResponse>
{
	public LogEventRequest_GACHA_EXCHANGE() : base("LogEventRequest")
	{
		request.AddString("eventKey", "GACHA_EXCHANGE");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	/// <summary>
	/// Uses AddObject, so EVENT_DATA goes out as a nested GSData object rather than text. The LAB_
	/// builders send the same key as a string instead.
	/// </summary>
	public LogEventRequest_GACHA_EXCHANGE Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Carries both challengeInstanceId and EVENT_DATA. The two setters write different keys, so the
/// order in which they are chained does not change the payload.
/// </summary>
public class LogChallengeEventRequest_GACHA_EXCHANGE : GSTypedRequest<LogChallengeEventRequest_GACHA_EXCHANGE, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_GACHA_EXCHANGE() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "GACHA_EXCHANGE");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_GACHA_EXCHANGE SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	/// <summary>
	/// Same nested-object form of EVENT_DATA as the plain exchange request, so one GSData value can
	/// be passed to either variant.
	/// </summary>
	public LogChallengeEventRequest_GACHA_EXCHANGE Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Premium gacha request with no setters, shaped like the daily one apart from its event key.
/// </summary>
public class LogEventRequest_GACHA_PREMIUM : GSTypedRequest<LogEventRequest_GACHA_PREMIUM, LogEventResponse>
{
	public LogEventRequest_GACHA_PREMIUM() : base("LogEventRequest")
	{
		request.AddString("eventKey", "GACHA_PREMIUM");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the premium gacha request. As with the daily one, the instance id is its
/// only optional field.
/// </summary>
public class LogChallengeEventRequest_GACHA_PREMIUM : GSTypedRequest<LogChallengeEventRequest_GACHA_PREMIUM, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_GACHA_PREMIUM() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "GACHA_PREMIUM");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_GACHA_PREMIUM SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Profile lookup request that still takes an optional EVENT_DATA object. If the setter is never
/// called, only eventKey is present in the request data.
/// </summary>
public class LogEventRequest_GET_PLAYER_PROFILE : GSTypedRequest<LogEventRequest_GET_PLAYER_PROFILE, LogEventResponse>
{
	public LogEventRequest_GET_PLAYER_PROFILE() : base("LogEventRequest")
	{
		request.AddString("eventKey", "GET_PLAYER_PROFILE");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	/// <summary>
	/// Returns this, so a chain such as new
	/// LogEventRequest_GET_PLAYER_PROFILE().Set_EVENT_DATA(data) yields the same instance, ready to
	/// send.
	/// </summary>
	public LogEventRequest_GET_PLAYER_PROFILE Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge profile request with both optional setters, mirroring the plain variant plus
/// challengeInstanceId.
/// </summary>
public class LogChallengeEventRequest_GET_PLAYER_PROFILE : GSTypedRequest<LogChallengeEventRequest_GET_PLAYER_PROFILE, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_GET_PLAYER_PROFILE() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "GET_PLAYER_PROFILE");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_GET_PLAYER_PROFILE SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_GET_PLAYER_PROFILE Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Virtual good lookup with no setters, so every instance carries the same single field.
/// </summary>
public class LogEventRequest_GET_PLAYER_VIRTUAL_GOOD : GSTypedRequest<LogEventRequest_GET_PLAYER_VIRTUAL_GOOD, LogEventResponse>
{
	public LogEventRequest_GET_PLAYER_VIRTUAL_GOOD() : base("LogEventRequest")
	{
		request.AddString("eventKey", "GET_PLAYER_VIRTUAL_GOOD");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the virtual good lookup. It adds only the instance id setter.
/// </summary>
public class LogChallengeEventRequest_GET_PLAYER_VIRTUAL_GOOD : GSTypedRequest<LogChallengeEventRequest_GET_PLAYER_VIRTUAL_GOOD, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_GET_PLAYER_VIRTUAL_GOOD() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "GET_PLAYER_VIRTUAL_GOOD");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_GET_PLAYER_VIRTUAL_GOOD SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Unit database request with no setters, identical in shape to the other parameterless lookups
/// apart from its key.
/// </summary>
public class LogEventRequest_GET_UNIT_DATABASE : GSTypedRequest<LogEventRequest_GET_UNIT_DATABASE, LogEventResponse>
{
	public LogEventRequest_GET_UNIT_DATABASE() : base("LogEventRequest")
	{
		request.AddString("eventKey", "GET_UNIT_DATABASE");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the unit database request. Nothing but challengeInstanceId can be added.
/// </summary>
public class LogChallengeEventRequest_GET_UNIT_DATABASE : GSTypedRequest<LogChallengeEventRequest_GET_UNIT_DATABASE, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_GET_UNIT_DATABASE() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "GET_UNIT_DATABASE");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_GET_UNIT_DATABASE SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Hero collection lookup with no setters.
/// </summary>
public class LogEventRequest_HERO_COLLECTION_GET : GSTypedRequest<LogEventRequest_HERO_COLLECTION_GET, LogEventResponse>
{
	public LogEventRequest_HERO_COLLECTION_GET() : base("LogEventRequest")
	{
		request.AddString("eventKey", "HERO_COLLECTION_GET");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the hero collection lookup, limited to the instance id field.
/// </summary>
public class LogChallengeEventRequest_HERO_COLLECTION_GET : GSTypedRequest<LogChallengeEventRequest_HERO_COLLECTION_GET, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_HERO_COLLECTION_GET() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "HERO_COLLECTION_GET");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_HERO_COLLECTION_GET SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Hero level-up request. Whatever the server needs about the hero goes inside the single
/// EVENT_DATA object, since no other setter exists.
/// </summary>
public class LogEventRequest_HERO_LEVEL_UP : GSTypedRequest<LogEventRequest_HERO_LEVEL_UP, LogEventResponse>
{
	public LogEventRequest_HERO_LEVEL_UP() : base("LogEventRequest")
	{
		request.AddString("eventKey", "HERO_LEVEL_UP");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	/// <summary>
	/// Each call hands the GSData to AddObject under the same EVENT_DATA key, so callers build the
	/// full object first rather than adding fields piece by piece through this setter.
	/// </summary>
	public LogEventRequest_HERO_LEVEL_UP Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the hero level-up request with both the instance id and the EVENT_DATA
/// object.
/// </summary>
public class LogChallengeEventRequest_HERO_LEVEL_UP : GSTypedRequest<LogChallengeEventRequest_HERO_LEVEL_UP, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_HERO_LEVEL_UP() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "HERO_LEVEL_UP");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_HERO_LEVEL_UP SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_HERO_LEVEL_UP Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Hero revive request that takes its details as one EVENT_DATA object.
/// </summary>
public class LogEventRequest_HERO_REVIVE : GSTypedRequest<LogEventRequest_HERO_REVIVE, LogEventResponse>
{
	public LogEventRequest_HERO_REVIVE() : base("LogEventRequest")
	{
		request.AddString("eventKey", "HERO_REVIVE");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	/// <summary>
	/// Same nested-object form as the other hero setters, so GSData built for one hero event
	/// matches this signature too.
	/// </summary>
	public LogEventRequest_HERO_REVIVE Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the revive request. Both setters return this and write separate keys.
/// </summary>
public class LogChallengeEventRequest_HERO_REVIVE : GSTypedRequest<LogChallengeEventRequest_HERO_REVIVE, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_HERO_REVIVE() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "HERO_REVIVE");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_HERO_REVIVE SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_HERO_REVIVE Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Hero sell request whose only optional field is the EVENT_DATA object.
/// </summary>
public class LogEventRequest_HERO_SELL : GSTypedRequest<LogEventRequest_HERO_SELL, LogEventResponse>
{
	public LogEventRequest_HERO_SELL() : base("LogEventRequest")
	{
		request.AddString("eventKey", "HERO_SELL");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	public LogEventRequest_HERO_SELL Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the sell request, offering the same two chained setters as the other hero
/// challenge classes.
/// </summary>
public class LogChallengeEventRequest_HERO_SELL : GSTypedRequest<LogChallengeEventRequest_HERO_SELL, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_HERO_SELL() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "HERO_SELL");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_HERO_SELL SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_HERO_SELL Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Altar assignment request that takes an EVENT_DATA object.
/// </summary>
public class LogEventRequest_HERO_SET_ALTAR : GSTypedRequest<LogEventRequest_HERO_SET_ALTAR, LogEventResponse>
{
	public LogEventRequest_HERO_SET_ALTAR() : base("LogEventRequest")
	{
		request.AddString("eventKey", "HERO_SET_ALTAR");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	public LogEventRequest_HERO_SET_ALTAR Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the altar request with challengeInstanceId and EVENT_DATA setters.
/// </summary>
public class LogChallengeEventRequest_HERO_SET_ALTAR : GSTypedRequest<LogChallengeEventRequest_HERO_SET_ALTAR, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_HERO_SET_ALTAR() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "HERO_SET_ALTAR");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_HERO_SET_ALTAR SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_HERO_SET_ALTAR Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Leader assignment request that takes an EVENT_DATA object.
/// </summary>
public class LogEventRequest_HERO_SET_LEADER : GSTypedRequest<LogEventRequest_HERO_SET_LEADER, LogEventResponse>
{
	public LogEventRequest_HERO_SET_LEADER() : base("LogEventRequest")
	{
		request.AddString("eventKey", "HERO_SET_LEADER");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	public LogEventRequest_HERO_SET_LEADER Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the leader request. Its setters match those of the other hero challenge
/// classes.
/// </summary>
public class LogChallengeEventRequest_HERO_SET_LEADER : GSTypedRequest<LogChallengeEventRequest_HERO_SET_LEADER, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_HERO_SET_LEADER() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "HERO_SET_LEADER");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_HERO_SET_LEADER SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_HERO_SET_LEADER Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Hero synthesis request that takes an EVENT_DATA object.
/// </summary>
public class LogEventRequest_HERO_SYNTHESIS : GSTypedRequest<LogEventRequest_HERO_SYNTHESIS, LogEventResponse>
{
	public LogEventRequest_HERO_SYNTHESIS() : base("LogEventRequest")
	{
		request.AddString("eventKey", "HERO_SYNTHESIS");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	public LogEventRequest_HERO_SYNTHESIS Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the synthesis request with both optional setters.
/// </summary>
public class LogChallengeEventRequest_HERO_SYNTHESIS : GSTypedRequest<LogChallengeEventRequest_HERO_SYNTHESIS, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_HERO_SYNTHESIS() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "HERO_SYNTHESIS");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_HERO_SYNTHESIS SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_HERO_SYNTHESIS Set_EVENT_DATA(GSData value)
	{
		request.AddObject("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Lab finish-now request. Here EVENT_DATA is typed as a string, not a GSData.
/// </summary>
public class LogEventRequest_LAB_FINISH_NOW : GSTypedRequest<LogEventRequest_LAB_FINISH_NOW, LogEventResponse>
{
	public LogEventRequest_LAB_FINISH_NOW() : base("LogEventRequest")
	{
		request.AddString("eventKey", "LAB_FINISH_NOW");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	/// <summary>
	/// Sends EVENT_DATA through AddString, so callers pass text. Passing a GSData does not compile,
	/// which keeps the lab events from receiving the object form used by the hero builders.
	/// </summary>
	public LogEventRequest_LAB_FINISH_NOW Set_EVENT_DATA(string value)
	{
		request.AddString("EVENT_DATA", value);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the finish-now request. It keeps the string form of EVENT_DATA.
/// </summary>
public class LogChallengeEventRequest_LAB_FINISH_NOW : GSTypedRequest<LogChallengeEventRequest_LAB_FINISH_NOW, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_LAB_FINISH_NOW() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "LAB_FINISH_NOW");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_LAB_FINISH_NOW SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_LAB_FINISH_NOW Set_EVENT_DATA(string value)
	{
		request.AddString("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Lab research request with a string EVENT_DATA.
/// </summary>
public class LogEventRequest_LAB_RESEARCH : GSTypedRequest<LogEventRequest_LAB_RESEARCH, LogEventResponse>
{
	public LogEventRequest_LAB_RESEARCH() : base("LogEventRequest")
	{
		request.AddString("eventKey", "LAB_RESEARCH");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	/// <summary>
	/// Like the other lab setters, this writes EVENT_DATA as a string under the same key that the
	/// hero classes fill with an object, so the value's type on the wire depends on which class
	/// sent it.
	/// </summary>
	public LogEventRequest_LAB_RESEARCH Set_EVENT_DATA(string value)
	{
		request.AddString("EVENT_DATA", value);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the lab research request with the string EVENT_DATA setter.
/// </summary>
public class LogChallengeEventRequest_LAB_RESEARCH : GSTypedRequest<LogChallengeEventRequest_LAB_RESEARCH, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_LAB_RESEARCH() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "LAB_RESEARCH");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_LAB_RESEARCH SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_LAB_RESEARCH Set_EVENT_DATA(string value)
	{
		request.AddString("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Request for the research-finished lab event, again with EVENT_DATA as a string.
/// </summary>
public class LogEventRequest_LAB_RESEARCH_FINISHED : GSTypedRequest<LogEventRequest_LAB_RESEARCH_FINISHED, LogEventResponse>
{
	public LogEventRequest_LAB_RESEARCH_FINISHED() : base("LogEventRequest")
	{
		request.AddString("eventKey", "LAB_RESEARCH_FINISHED");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	public LogEventRequest_LAB_RESEARCH_FINISHED Set_EVENT_DATA(string value)
	{
		request.AddString("EVENT_DATA", value);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the research-finished request. Both of its setters take strings.
/// </summary>
public class LogChallengeEventRequest_LAB_RESEARCH_FINISHED : GSTypedRequest<LogChallengeEventRequest_LAB_RESEARCH_FINISHED, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_LAB_RESEARCH_FINISHED() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "LAB_RESEARCH_FINISHED");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_LAB_RESEARCH_FINISHED SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	public LogChallengeEventRequest_LAB_RESEARCH_FINISHED Set_EVENT_DATA(string value)
	{
		request.AddString("EVENT_DATA", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// League lookup with no setters.
/// </summary>
public class LogEventRequest_LEAGUE_GET : GSTypedRequest<LogEventRequest_LEAGUE_GET, LogEventResponse>
{
	public LogEventRequest_LEAGUE_GET() : base("LogEventRequest")
	{
		request.AddString("eventKey", "LEAGUE_GET");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the league lookup, with only the instance id setter.
/// </summary>
public class LogChallengeEventRequest_LEAGUE_GET : GSTypedRequest<LogChallengeEventRequest_LEAGUE_GET, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_LEAGUE_GET() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "LEAGUE_GET");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_LEAGUE_GET SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Login check request. It has no EVENT_DATA and instead takes a BUILD_INFO object.
/// </summary>
public class LogEventRequest_LoginCheck : GSTypedRequest<LogEventRequest_LoginCheck, LogEventResponse>
{
	public LogEventRequest_LoginCheck() : base("LogEventRequest")
	{
		request.AddString("eventKey", "LoginCheck");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	/// <summary>
	/// Adds the GSData under BUILD_INFO with AddObject. This is the only setter in these classes
	/// that writes that key.
	/// </summary>
	public LogEventRequest_LoginCheck Set_BUILD_INFO(GSData value)
	{
		request.AddObject("BUILD_INFO", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the login check, pairing challengeInstanceId with BUILD_INFO.
/// </summary>
public class LogChallengeEventRequest_LoginCheck : GSTypedRequest<LogChallengeEventRequest_LoginCheck, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_LoginCheck() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "LoginCheck");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_LoginCheck SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	/// <summary>
	/// Same nested-object form as the plain login check, so one GSData value fits both classes.
	/// </summary>
	public LogChallengeEventRequest_LoginCheck Set_BUILD_INFO(GSData value)
	{
		request.AddObject("BUILD_INFO", value);
		return this;
	}
	
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Mail delete request. It takes a MESSAGE_ID string in place of EVENT_DATA.
/// </summary>
public class LogEventRequest_MAIL_DELETE : GSTypedRequest<LogEventRequest_MAIL_DELETE, LogEventResponse>
{
	public LogEventRequest_MAIL_DELETE() : base("LogEventRequest")
	{
		request.AddString("eventKey", "MAIL_DELETE");
	}
	
	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogEventResponse((GSData)response);
	}
	/// <summary>
	/// Writes MESSAGE_ID as a string. If it is never called, the request carries only eventKey.
	/// </summary>
	public LogEventRequest_MAIL_DELETE Set_MESSAGE_ID(string value)
	{
		request.AddString("MESSAGE_ID", value);
		return this;
	}
};

}
namespace GameSparks.Api.Requests{
/// <summary>
/// Challenge variant of the mail delete request, with instance id and message id setters.
/// </summary>
public class LogChallengeEventRequest_MAIL_DELETE : GSTypedRequest<LogChallengeEventRequest_MAIL_DELETE, LogChallengeEventResponse>
{
	public LogChallengeEventRequest_MAIL_DELETE() : base("LogChallengeEventRequest")
	{
		request.AddString("eventKey", "MAIL_DELETE");
	}

	protected override GSTypedResponse BuildResponse(GSObject response)
	{
	    return new LogChallengeEventResponse((GSData)response);
	}
	
	public LogChallengeEventRequest_MAIL_DELETE SetChallengeInstanceId(string challengeInstanceId)
	{
	    request.AddString("challengeInstanceId", challengeInstanceId);
		return this;
	}
	/// <summary>
	/// Mirrors the plain variant's setter and returns this, so the message id and instance id can
	/// be chained in either order.
	/// </summary>
	public LogChallengeEventRequest_MAIL_DELETE Set_MESSAGE_ID(string value)
	{
		request.AddString("MESSAGE_ID", value);
		return this;
	}
	
};

}
