// Stand-in for the Apple in-app purchase plugin: BalanceController only declares a field of this type.
public class AppleIAB
{
}
