// Stand-in for the native online SDK behind 002_part's MSDK.cs: analytics (events recorded with
// their parameters), the mailbox (mails sent to the guest arrive in its inbox) and game sessions
// (created with the guest and its friends). The game itself uses none of these.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

public partial class MSDK
{
	private static Dictionary<string, Dictionary<string, string>> s_EventParameters = new Dictionary<string, Dictionary<string, string>>();
	private static HashSet<string> s_TimedEvents = new HashSet<string>();
	private static List<string> s_SentEvents = new List<string>();
	private static string s_DNAToken;
	private static Dictionary<IntPtr, List<string>> s_MailRecipients = new Dictionary<IntPtr, List<string>>();
	private static List<msdk_Mail> s_Inbox = new List<msdk_Mail>();
	private static IntPtr s_InboxAnswer;
	private static IntPtr s_MailAnswer;
	private static Dictionary<IntPtr, List<string>> s_SessionFriends = new Dictionary<IntPtr, List<string>>();
	private static List<msdk_GameSession> s_Sessions = new List<msdk_GameSession>();
	private static IntPtr s_SessionsAnswer;
	private static IntPtr s_CreatedSession;
	private static Dictionary<string, int> s_Invitations = new Dictionary<string, int>();

	#region Analytics

	private static void Analytics_AddParamFbString(MSDK_FACEBOOK_EVENT eventId, MSDK_FACEBOOK_PARAM param, IntPtr value)
	{
		AddEventParameter("facebook:" + eventId, param.ToString(), Marshal.PtrToStringAnsi(value));
	}

	private static void Analytics_SetDNAToken(IntPtr token, msdk_VallaraServicesTokenType type)
	{
		s_DNAToken = Marshal.PtrToStringAnsi(token);
	}

	private static void Analytics_AddDNAStartEventParameter(IntPtr key, IntPtr value)
	{
		AddEventParameter("dna:start", Marshal.PtrToStringAnsi(key), Marshal.PtrToStringAnsi(value));
	}

	private static void Analytics_AddEventParameter(IntPtr eventId, IntPtr key, IntPtr value)
	{
		AddEventParameter(Marshal.PtrToStringAnsi(eventId), Marshal.PtrToStringAnsi(key), Marshal.PtrToStringAnsi(value));
	}

	private static void Analytics_AddEventParameterInt(IntPtr eventId, IntPtr key, int value)
	{
		AddEventParameter(Marshal.PtrToStringAnsi(eventId), Marshal.PtrToStringAnsi(key), value.ToString(CultureInfo.InvariantCulture));
	}

	private static void Analytics_AddEventParameterUInt(IntPtr eventId, IntPtr key, uint value)
	{
		AddEventParameter(Marshal.PtrToStringAnsi(eventId), Marshal.PtrToStringAnsi(key), value.ToString(CultureInfo.InvariantCulture));
	}

	private static void Analytics_AddEventParameterFloat(IntPtr eventId, IntPtr key, float value)
	{
		AddEventParameter(Marshal.PtrToStringAnsi(eventId), Marshal.PtrToStringAnsi(key), value.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Sends the event with its parameters; a timed event is sent when it ends.
	/// </summary>
	private static void Analytics_SendEvent(IntPtr eventId, char isTimed)
	{
		string id = Marshal.PtrToStringAnsi(eventId);
		if (isTimed != 0)
		{
			s_TimedEvents.Add(id);
		}
		else
		{
			SendEvent(id);
		}
	}

	private static void Analytics_SendEventOnService(IntPtr eventId, char isTimed, msdk_Service service)
	{
		Analytics_SendEvent(eventId, isTimed);
	}

	private static void Analytics_EndEvent(IntPtr eventId)
	{
		string id = Marshal.PtrToStringAnsi(eventId);
		if (s_TimedEvents.Remove(id))
		{
			SendEvent(id);
		}
	}

	private static void AddEventParameter(string eventId, string key, string value)
	{
		if (!s_EventParameters.ContainsKey(eventId))
		{
			s_EventParameters[eventId] = new Dictionary<string, string>();
		}
		s_EventParameters[eventId][key] = value;
	}

	private static void SendEvent(string eventId)
	{
		Dictionary<string, string> parameters;
		s_EventParameters.TryGetValue(eventId, out parameters);
		s_SentEvents.Add(eventId + " " + JsonConvert.SerializeObject(parameters ?? new Dictionary<string, string>()));
		s_EventParameters.Remove(eventId);
	}

	#endregion
	#region Mailbox

	private static IntPtr Mailbox_CreateMail(IntPtr message, IntPtr title)
	{
		msdk_Mail mail = new msdk_Mail();
		mail.title = Marshal.PtrToStringAnsi(title);
		mail.message = Marshal.PtrToStringAnsi(message);
		IntPtr block = NativeCopy(mail);
		s_MailRecipients[block] = new List<string>();
		return block;
	}

	private static void Mailbox_AddRecipient(IntPtr mail, IntPtr user)
	{
		s_MailRecipients[mail].Add(Marshal.PtrToStructure<msdk_UserInfo>(user).userId);
	}

	/// <summary>
	/// Sends the mail; the guest's inbox gets it when the guest is one of its recipients.
	/// </summary>
	private static void Mailbox_SendMail(IntPtr mail)
	{
		if (s_MailRecipients[mail].Contains(State().userId))
		{
			s_Inbox.Add(Marshal.PtrToStructure<msdk_Mail>(mail));
		}
	}

	private static IntPtr Mailbox_ResultGet()
	{
		NativeFreeArray<msdk_Mail>(s_InboxAnswer);
		s_InboxAnswer = NativeArray(s_Inbox);
		return s_InboxAnswer;
	}

	private static void Mailbox_CallRead(IntPtr mail)
	{
		Complete("read:" + Marshal.PtrToStructure<msdk_Mail>(mail).title, msdk_Result.SUCCESS);
	}

	private static msdk_Status Mailbox_StatusRead(IntPtr mail)
	{
		return StatusOf("read:" + Marshal.PtrToStructure<msdk_Mail>(mail).title);
	}

	private static IntPtr Mailbox_ResultRead(IntPtr mail)
	{
		string title = Marshal.PtrToStructure<msdk_Mail>(mail).title;
		return NativeString(ref s_MailAnswer, s_Inbox.Where(entry => entry.title == title).Select(entry => entry.message).FirstOrDefault());
	}

	private static void Mailbox_ReleaseRead(IntPtr mail)
	{
		Release("read:" + Marshal.PtrToStructure<msdk_Mail>(mail).title);
	}

	private static void Mailbox_Delete(IntPtr mail)
	{
		string title = Marshal.PtrToStructure<msdk_Mail>(mail).title;
		s_Inbox.RemoveAll(entry => entry.title == title);
	}

	#endregion
	#region Sessions

	private static IntPtr GameSession_Prepare(uint expiration)
	{
		msdk_GameSession session = new msdk_GameSession();
		session.expiration = expiration;
		IntPtr block = NativeCopy(session);
		s_SessionFriends[block] = new List<string>();
		return block;
	}

	private static void GameSession_AddFriend(IntPtr session, IntPtr user)
	{
		s_SessionFriends[session].Add(Marshal.PtrToStructure<msdk_UserInfo>(user).userId);
	}

	/// <summary>
	/// Creates the prepared session under a new id, with the guest and the friends added to it.
	/// </summary>
	private static void GameSession_CallCreate(IntPtr session)
	{
		msdk_GameSession created = Marshal.PtrToStructure<msdk_GameSession>(session);
		created.sessionId = "session_" + s_Sessions.Count + "_" + State().userId + "_" + string.Join("_", s_SessionFriends[session]);
		s_Sessions.Add(created);
		NativeFree<msdk_GameSession>(s_CreatedSession);
		s_CreatedSession = NativeCopy(created);
	}

	private static IntPtr GameSession_ResultCreate()
	{
		return s_CreatedSession;
	}

	private static IntPtr GameSession_ResultGet()
	{
		NativeFreeArray<msdk_GameSession>(s_SessionsAnswer);
		s_SessionsAnswer = NativeArray(s_Sessions);
		return s_SessionsAnswer;
	}

	/// <summary>
	/// Grants or revokes a user's access to a session; it fails for a session that does not exist.
	/// </summary>
	private static void GameSession_CallUserAccess(IntPtr session, msdk_GameSessionAccess access, IntPtr user)
	{
		string id = Marshal.PtrToStructure<msdk_GameSession>(session).sessionId;
		Complete("access:" + user.ToInt64(), s_Sessions.Exists(entry => entry.sessionId == id) ? msdk_Result.SUCCESS : msdk_Result.MSDK_UNKNOW_ERROR);
	}

	private static msdk_Status GameSession_StatusUserAccess(IntPtr user)
	{
		return StatusOf("access:" + user.ToInt64());
	}

	private static msdk_Result GameSession_ResultUserAccess(IntPtr user)
	{
		return ResultOf("access:" + user.ToInt64());
	}

	private static void GameSession_ReleaseUserAccess(IntPtr user)
	{
		Release("access:" + user.ToInt64());
	}

	private static void GameSession_CallInvite(IntPtr session, uint invitationType, IntPtr message)
	{
		string id = Marshal.PtrToStructure<msdk_GameSession>(session).sessionId ?? string.Empty;
		int sent;
		s_Invitations.TryGetValue(id, out sent);
		s_Invitations[id] = sent + 1;
	}

	private static void GameSession_CallStop(IntPtr session)
	{
		string id = Marshal.PtrToStructure<msdk_GameSession>(session).sessionId;
		s_Sessions.RemoveAll(entry => entry.sessionId == id);
	}

	#endregion
}
