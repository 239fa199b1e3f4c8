/// <summary>
/// A static class whose ClearAllStatics method is empty.
/// </summary>
public static class WeaponsFactory {

	public static void ClearAllStatics () {
	}
}
