// Stand-in for the alternate public-address source (a TCP service on the internet that answers each caller with its address): the same, on 127.0.0.1.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class AlternateIPSource
{
	/// <summary>Listens on 127.0.0.1 and returns the port; each connection gets its own address and is closed.</summary>
	public static int Start()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Task.Run(async () => {
			while (true)
			{
				using (TcpClient client = await listener.AcceptTcpClientAsync())
				{
					byte[] answer = Encoding.ASCII.GetBytes(((IPEndPoint)client.Client.RemoteEndPoint).Address + "\n");
					await client.GetStream().WriteAsync(answer, 0, answer.Length);
				}
			}
		});
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}
}
