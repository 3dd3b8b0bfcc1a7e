namespace Gardaria.Core
{
    /// <summary>
    /// Platform hook for short messages to the user (toasts).
    /// </summary>
    public interface IBaseNotifier
    {
        void ShowToast(string message);
    }
}
