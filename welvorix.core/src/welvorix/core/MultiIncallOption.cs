/*
 * In-call option values numbered from 0. The first six carry a LocalizedDescription text for
 * EnumDescriptionTypeConverter, while Single and Cancel carry none.
 */
using System.ComponentModel;

namespace welvorix.core;

	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum MultiIncallOption
	{
		[LocalizedDescription("Merge Calls")] MergeCalls,
		[LocalizedDescription("Invite to Conference")] InviteConference,
		[LocalizedDescription("Start Recording")] StartRecording,
		[LocalizedDescription("Stop Recording")] StopRecording,
		[LocalizedDescription("Copy Number")] CopyNumber,
		[LocalizedDescription("Copy Caller Id")] CopyCallerId,
		Single,
		Cancel,
	}
