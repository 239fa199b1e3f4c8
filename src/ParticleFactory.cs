/// <summary>
/// A static class whose Initialize method is empty.
/// </summary>
public static class ParticleFactory {

	public static void Initialize () {
	}
}
