/// <summary>
/// A single static switch allowing swear words, true unless set false.
/// </summary>
public static class Censor {

	public static bool allowSwearWords = true;
}
