/*
 * Records a saved page together with the time it was added and a sync state, which starts as New
 * unless a caller passes another.
 */
using System;

namespace Gardaria.Connect
{
    public sealed class Bookmark
    {
        public Bookmark()
        {
            SyncState = BookmarkSyncState.New;
        }
        public Bookmark(PageInfo pageInfo, BookmarkSyncState syncState = BookmarkSyncState.New, DateTime? created = null)
        {
            // Stores a copy, so later edits to the caller's PageInfo leave the bookmark unchanged.
            PageInfo = new PageInfo(pageInfo);
            AddedDateTime = created ?? DateTime.Now;
            SyncState = syncState;
        }
        public PageInfo PageInfo { get; set; }

        public DateTime AddedDateTime { get; set; }

        public BookmarkSyncState SyncState { get; set; }
    }
}
