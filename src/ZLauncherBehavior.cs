using UnityEngine;
using System.Diagnostics;
using Process = System.Diagnostics.Process;

public class ZLauncherBehavior : MonoBehaviour
{

	// Use this for initialization
	void Start () {
	
		// Quit is scheduled before launching, so the launcher still closes after six seconds even
		// if starting the game throws.
		Invoke ("Quit", 6);

		// Only the Windows and macOS players launch anything; on any other platform the launcher
		// just waits and quits.
		if (Application.platform == RuntimePlatform.WindowsPlayer) {
			Process.Start ("WeNeedToGoDeeper.exe");		
		}
		
		if (Application.platform == RuntimePlatform.OSXPlayer) {
			Process.Start ("WeNeedToGoDeeper.app");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void Quit ()
	{
		Application.Quit ();
	}
}
