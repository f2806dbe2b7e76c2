// Ad feature switches that AdsManagerInfo sets from the remote switch service.
public class Const
{
	public static bool adShow;
	public static bool permanent_banner;
	public static bool forceToExit;
	public static bool autoVedio;
}
