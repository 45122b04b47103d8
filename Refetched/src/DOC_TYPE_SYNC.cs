/*
 * Chooses whether SetDocTypeSync's document types are the only ones synced or the ones excluded.
 */
#pragma warning disable 0108

namespace Refetched
{
	public enum DOC_TYPE_SYNC
	{
		ONLY_SYNC_SPE_TYPE = 0,
		SYNC_EXCEPT_SPE_TYPE = 1
	}
}
