/// <summary>
/// Implemented by objects that set themselves up once the main game scene has loaded.
/// </summary>
public interface IMainSceneChange {
	void MainSceneChange();
}
