/// <summary>
/// Each GetRelic call builds a new Relic for the given enum member.
/// </summary>
public static class RelicsController {

	public enum RELICS { Encased_Staff }

	public static Relic GetRelic (RELICS relic) {
		return new Relic (relic);
	}
}
