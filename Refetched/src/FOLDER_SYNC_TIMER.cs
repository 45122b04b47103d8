/*
 * Timer mode values exchanged by GetSynTimer and SetSynTimer on a folder sync item.
 */
#pragma warning disable 0108

namespace Refetched
{
	public enum FOLDER_SYNC_TIMER
	{
		SYNC_TIMER_NONE = 0,
		SYNC_TIMER_AUTO = 1,
		SYNC_TIMER_SET = 2,
		SYNC_TIMER_ALL = 3
	}
}
