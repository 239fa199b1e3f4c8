using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void MainMenuStartsAHostWithTheLocalPlayer()
	{
		LoadScene("MainMenu");
		Run(0.2f);
		Assert.True(NetworkServer.active);
		Assert.NotNull(NetworkManagerBehavior.myPlayerNetworking);
		Assert.True(NetworkManagerBehavior.myLocalPlayer.GetComponent<NetworkIdentity>().isLocalPlayer);
	}
}
