// Stand-in for the Google Play in-app billing plugin: BalanceController only declares a field of this type.
public class GoogleIAB
{
}
