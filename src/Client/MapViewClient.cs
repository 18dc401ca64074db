/*
 * Wraps HTTP access to the map server. A client holds one HttpClient with a base address and a
 * Token header, and GetAsync turns each JSON reply into the requested type. MapViewResource binds
 * a client to a fixed path. AmsLoginClient logs on by sending the user name as the token and the
 * password as the body, and gets back an Account.
 */
namespace Ixdalin.MapView.Client;

public class MapViewClient
{
	private readonly HttpClient _httpClient;

	public MapViewClient(Uri server, string token)
	{
		_httpClient = new HttpClient { BaseAddress = server };
		_httpClient.DefaultRequestHeaders.Add("Token", token);
		Version = new MapViewResource<string>(this, "version");
	}

	public MapViewResource<string> Version { get; }

	public async Task<T> GetAsync<T>(string path, string content = null)
	{
		// Only null selects GET. An empty string still sends a POST with an empty body.
		using var response = content == null
			? await _httpClient.GetAsync(path)
			: await _httpClient.PostAsync(path, new StringContent(content));
		// A 401 is turned into UnauthorizedAccessException before EnsureSuccessStatusCode runs, so
		// callers can tell a rejected token apart from other HTTP failures.
		if (response.StatusCode == HttpStatusCode.Unauthorized)
		{
			throw new UnauthorizedAccessException("Unknown operator or wrong password");
		}

		response.EnsureSuccessStatusCode();
		return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
	}
}

public class MapViewResource<T>
{
	private readonly MapViewClient _client;
	private readonly string _path;

	public MapViewResource(MapViewClient client, string path)
	{
		_client = client;
		_path = path;
	}

	public Task<T> GetAsync() => _client.GetAsync<T>(_path);
}

public class AmsLoginClient
{
	public Task<Account> LogonAsync(Uri server, string name, string password)
		=> new MapViewClient(server, name).GetAsync<Account>("logon", password);
}

public class Account
{
	public string Token { get; set; }
	public List<string> Rights { get; set; }
	public List<string> Divisions { get; set; }
}

public class MapItem
{
	public string Name { get; set; }
	public string SceneId { get; set; }

	public override string ToString() => Name;
}

public class Scene : MapItem
{
	public string Id { get; set; }
	public bool IsHome { get; set; }
}
