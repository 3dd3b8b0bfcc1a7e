/*
 * Kinds of push notification; GameNotification derives all of them except StartGame from its ids.
 */
namespace Gardaria.Core.PushNotifications
{
    public enum NotificationType
    {
        Invite,
        StartGame,
        NextRound,
        Unknown,
    }
}
