/// <summary>
/// Two process-wide static flags, isServer and isClient, with no behaviour.
/// </summary>
public class NetworkEventos {

	public static bool isServer;
	public static bool isClient;
}
