/*
 * Sync state stored as a short: New is 0, Synced is 1 and Deleted is 2.
 */
namespace Gardaria.Connect
{
    public enum BookmarkSyncState : short
    {
        New = 0,
        Synced,
        Deleted,
    }
}
