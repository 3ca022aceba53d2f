namespace RenbeZo.Helium.Results.Com
{
    /// <summary>
    /// Receives the notifications of the database Manager; BradevexDBLibrary hands them on to the
    /// client.
    /// </summary>
    public interface INotificationObject
    {
        void NotifyClient(int NotifyCode, string StringValue);
    }
}
