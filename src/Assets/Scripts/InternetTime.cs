/// <summary>
/// Returns the device clock's current UTC time from DateTime.UtcNow, without any network lookup.
/// </summary>
public static class InternetTime
{
    public static System.DateTime UTCGetTime()
    {
        return System.DateTime.UtcNow;
    }
}
