/*
 * Bundles the XMPP event handlers into one packed struct, which native code receives as a name
 * plus 23 function pointers, one per cdecl delegate type declared below. It also defines integer
 * enums for presence, chat state and subscription. The order of the function-pointer fields
 * decides which native slot calls which handler, so it must match the native struct exactly. Every
 * text argument arrives as an IntPtr, so each handler copies the string itself. Each delegate
 * stored in the struct must stay referenced on the managed side while native code can still call
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace welvorix.core;

	/// <summary>
	/// Pack = 1 places the fields at consecutive pointer-sized offsets. In a 64-bit process name is
	/// at 0, connected at 8 and roomInvitation at 184, for 192 bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct XmppCallbacks
	{
		/// <summary>
		/// A delegate field left unassigned marshals as a null function pointer.
		/// </summary>
		[MarshalAs(UnmanagedType.LPStr)] public string name;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppConnectedCallback connected;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppDisconnectedCallback disconnected;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppIncomingMessageCallback incomingMessage;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppMessageReceiptCallback messageReceipt;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppChatStateCallback chatState;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppPresenceCallback presence;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppRosterItemCallback rosterItem;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppRosterCompleteCallback rosterComplete;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppGroupMessageCallback groupMessage;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppRoomJoinedCallback roomJoined;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppRoomLeftCallback roomLeft;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppRoomOccupantCallback roomOccupant;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppRoomDiscoveredCallback roomDiscovered;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppChatMarkerCallback chatMarker;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppMamMessageCallback mamMessage;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppMamCompleteCallback mamComplete;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppUploadSlotCallback uploadSlot;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppVcardCallback vcard;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppSubscriptionRequestCallback subscriptionRequest;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppMessageReactionCallback messageReaction;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppFileOfferCallback fileOffer;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppRoomCreatedCallback roomCreated;
		[MarshalAs(UnmanagedType.FunctionPtr)] public XmppRoomInvitationCallback roomInvitation;
	}

	/// <summary>
	/// Each of the 23 callbacks receives xmppProfileId as its first argument.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppConnectedCallback(int xmppProfileId);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppDisconnectedCallback(int xmppProfileId, int errorCode);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppIncomingMessageCallback(int xmppProfileId, IntPtr fromJid, IntPtr body, IntPtr messageId, IntPtr threadId, IntPtr serverStanzaId);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppMessageReceiptCallback(int xmppProfileId, IntPtr fromJid, IntPtr messageId);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppChatStateCallback(int xmppProfileId, IntPtr fromJid, int state);
	/// <summary>
	/// show arrives as a plain int. If it is cast to XmppPresenceShow, only 0 to 5 give named
	/// members; any other number casts without error to an unnamed value.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppPresenceCallback(int xmppProfileId, IntPtr fromJid, int show, IntPtr status);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppRosterItemCallback(int xmppProfileId, IntPtr jid, IntPtr name, IntPtr group, int subscription);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppRosterCompleteCallback(int xmppProfileId);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppGroupMessageCallback(int xmppProfileId, IntPtr roomJid, IntPtr fromNick, IntPtr body, IntPtr messageId, IntPtr timestamp);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppRoomJoinedCallback(int xmppProfileId, IntPtr roomJid);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppRoomLeftCallback(int xmppProfileId, IntPtr roomJid);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppRoomOccupantCallback(int xmppProfileId, IntPtr roomJid, IntPtr nick, int show, int affiliation);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppRoomDiscoveredCallback(int xmppProfileId, IntPtr roomJid, IntPtr roomName);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppChatMarkerCallback(int xmppProfileId, IntPtr fromJid, IntPtr messageId, int markerType);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppMamMessageCallback(int xmppProfileId, IntPtr fromJid, IntPtr toJid, IntPtr body, IntPtr stanzaId, IntPtr timestamp);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]	public delegate void XmppMamCompleteCallback(int xmppProfileId, int complete);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppUploadSlotCallback(int xmppProfileId, IntPtr putUrl, IntPtr getUrl);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppVcardCallback(int xmppProfileId, IntPtr jid, IntPtr photoBase64, IntPtr fullName);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppSubscriptionRequestCallback(int xmppProfileId, IntPtr fromJid);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppMessageReactionCallback(int xmppProfileId, IntPtr fromJid, IntPtr messageId, IntPtr emojis);
	/// <summary>
	/// fileSize is a 64-bit long, so the native parameter must be 64 bits wide too, or the
	/// arguments after it are read wrongly.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppFileOfferCallback(int xmppProfileId, IntPtr fromJid, IntPtr sid, IntPtr filename, long fileSize, IntPtr description);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppRoomCreatedCallback(int xmppProfileId, IntPtr roomJid);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)] public delegate void XmppRoomInvitationCallback(int xmppProfileId, IntPtr roomJid, IntPtr fromJid, IntPtr reason);

	/// <summary>
	/// XMPP presence show values.
	/// </summary>
	public enum XmppPresenceShow
	{
		/// <summary>
		/// Explicit values fix each member's integer, so reordering members leaves the numbers
		/// passed across interop unchanged.
		/// </summary>
		Online = 0,
		Away = 1,
		Chat = 2,
		Dnd = 3,
		Xa = 4,
		Unavailable = 5
	}

	/// <summary>
	/// XMPP chat state values.
	/// </summary>
	public enum XmppChatState
	{
		/// <summary>
		/// Fixed values 0 to 4. An int outside this range still casts to XmppChatState without
		/// error.
		/// </summary>
		Active = 0,
		Composing = 1,
		Paused = 2,
		Inactive = 3,
		Gone = 4
	}

	/// <summary>
	/// XMPP roster subscription state.
	/// </summary>
	public enum XmppSubscription
	{
		/// <summary>
		/// None is 0, so default(XmppSubscription) is None. Remove is 4.
		/// </summary>
		None = 0,
		To = 1,
		From = 2,
		Both = 3,
		Remove = 4
	}
