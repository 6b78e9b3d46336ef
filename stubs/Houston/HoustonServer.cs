// Stand-in for the Houston server that 006's services call: a small HTTP server on 127.0.0.1 that
// keeps each user's game save, ranks leaderboard scores and serves the dynamic store document
// (dynamic_store.json, shipped with it). Users are known by the access token SignIn hands out.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HoustonStandIn
{
	/// <summary>
	/// Serves user_profile (game_get, game_set), leaderboard (register_score, get_score,
	/// get_around) and dynamic_store (product, portal, version) under its base URL.
	/// </summary>
	public class HoustonServer : IDisposable
	{
		private const int k_DefaultAroundPlayers = 10;

		private class Score
		{
			public string federatedId;
			public string name;
			public int value;
			public string extra;
			public string group;
			public string country;
		}

		private readonly HttpListener m_Listener = new HttpListener();
		private readonly object m_Lock = new object();
		private readonly Dictionary<string, string> m_Users = new Dictionary<string, string>();
		private readonly Dictionary<string, string> m_Saves = new Dictionary<string, string>();
		private readonly Dictionary<string, List<Score>> m_Leaderboards = new Dictionary<string, List<Score>>();
		private readonly JObject m_Stores;

		public string baseUrl { get; private set; }
		public string userProfileURL { get { return baseUrl + "user_profile"; } }
		public string leaderBoardURL { get { return baseUrl + "leaderboard"; } }
		public string dynamicStoreURL { get { return baseUrl + "dynamic_store"; } }

		/// <summary>
		/// Starts listening on http://127.0.0.1:port/ (port 0: a free one).
		/// </summary>
		public HoustonServer(int port = 0)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			using (Stream stores = Assembly.GetExecutingAssembly().GetManifestResourceStream("HoustonStandIn.dynamic_store.json"))
			{
				m_Stores = JObject.Parse(new StreamReader(stores).ReadToEnd());
			}
			baseUrl = "http://" + IPAddress.Loopback + ":" + port + "/";
			m_Listener.Prefixes.Add(baseUrl);
			m_Listener.Start();
			Task.Run(Serve);
		}

		/// <summary>
		/// Signs the user in (as the login service would): the access token its requests carry.
		/// </summary>
		public string SignIn(string federatedId)
		{
			string token = Guid.NewGuid().ToString("N");
			lock (m_Lock)
			{
				m_Users[token] = federatedId;
			}
			return token;
		}

		public void Dispose()
		{
			m_Listener.Close();
		}

		private async Task Serve()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await m_Listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				int code = 200;
				string body;
				try
				{
					lock (m_Lock)
					{
						body = Answer(context.Request);
					}
				}
				catch (Exception e)
				{
					code = e is HttpAnswer ? ((HttpAnswer)e).code : 500;
					body = new JObject(new JProperty("error", e.Message)).ToString(Formatting.None);
				}
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				context.Response.StatusCode = code;
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		private class HttpAnswer : Exception
		{
			public int code;

			public HttpAnswer(int code, string message) : base(message)
			{
				this.code = code;
			}
		}

		private string Answer(HttpListenerRequest request)
		{
			NameValueCollection query = request.QueryString;
			switch (request.Url.AbsolutePath.Trim('/') + ":" + query["action"])
			{
				case "user_profile:game_get":
					string save;
					return m_Saves.TryGetValue(User(query), out save) ? "[" + save + "]" : "[]";
				case "user_profile:game_set":
					string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
					m_Saves[User(query)] = Required(HttpUtility.ParseQueryString(form), "data");
					return "{}";
				case "leaderboard:register_score":
					return RegisterScore(query);
				case "leaderboard:get_score":
					return GetScore(query);
				case "leaderboard:get_around":
					return GetAround(query);
				case "dynamic_store:":
					return Store(query);
				default:
					throw new HttpAnswer(404, "no such service");
			}
		}

		/// <summary>
		/// The user whose access token the request carries.
		/// </summary>
		private string User(NameValueCollection query)
		{
			string federatedId;
			if (!m_Users.TryGetValue(query["brimedex_access_token"] ?? string.Empty, out federatedId))
			{
				throw new HttpAnswer(401, "unknown access token");
			}
			return federatedId;
		}

		private static string Required(NameValueCollection values, string name)
		{
			string value = values[name];
			if (string.IsNullOrEmpty(value))
			{
				throw new HttpAnswer(400, "missing " + name);
			}
			return value;
		}

		/// <summary>
		/// Puts the user's score (JSON with Value and Extra) on the board in place of their last one.
		/// The name comes in Base64.
		/// </summary>
		private string RegisterScore(NameValueCollection query)
		{
			Score score = new Score();
			score.federatedId = User(query);
			try
			{
				JObject attributes = JObject.Parse(Required(query, "score"));
				score.value = (int)attributes["Value"];
				score.extra = (string)attributes["Extra"];
				score.name = Encoding.UTF8.GetString(Convert.FromBase64String(Required(query, "name")));
			}
			catch (Exception e) when (e is JsonException || e is FormatException || e is ArgumentException)
			{
				throw new HttpAnswer(400, "unreadable score or name");
			}
			score.group = query["group"];
			score.country = query["country"];
			List<Score> board = Board(Required(query, "lb_code"));
			board.RemoveAll(entry => entry.federatedId == score.federatedId);
			board.Add(score);
			return "{}";
		}

		private string GetScore(NameValueCollection query)
		{
			string federatedId = Required(query, "federated_id");
			return Records(Ranked(query).Where(entry => entry.federatedId == federatedId), query).ToString(Formatting.None);
		}

		/// <summary>
		/// The scores equal to the player's, the nearest ones below ("beaten") and above ("to beat");
		/// "[]" when the player has no score on the board.
		/// </summary>
		private string GetAround(NameValueCollection query)
		{
			string federatedId = Required(query, "federated_id");
			List<Score> ranked = Ranked(query);
			Score player = ranked.Find(entry => entry.federatedId == federatedId);
			if (player == null)
			{
				return "[]";
			}
			int beaten;
			int toBeat;
			if (!int.TryParse(query["beaten_players"], out beaten) || !int.TryParse(query["players_to_beat"], out toBeat))
			{
				beaten = toBeat = k_DefaultAroundPlayers;
			}
			JObject around = new JObject();
			around["identical"] = Records(ranked.Where(entry => entry.value == player.value), query);
			around["beaten"] = Records(ranked.Where(entry => entry.value < player.value).Take(beaten), query);
			around["to beat"] = Records(ranked.Where(entry => entry.value > player.value).Reverse().Take(toBeat).Reverse(), query);
			return around.ToString(Formatting.None);
		}

		private List<Score> Board(string leaderboardCode)
		{
			List<Score> board;
			if (!m_Leaderboards.TryGetValue(leaderboardCode, out board))
			{
				board = new List<Score>();
				m_Leaderboards[leaderboardCode] = board;
			}
			return board;
		}

		/// <summary>
		/// The board's scores in the request's group and country, highest first.
		/// </summary>
		private List<Score> Ranked(NameValueCollection query)
		{
			string group = query["group"];
			string country = query["country"];
			return Board(Required(query, "lb_code")).Where(entry => (group == null || entry.group == group) && (country == null || entry.country == country))
				.OrderByDescending(entry => entry.value).ToList();
		}

		private static JArray Records(IEnumerable<Score> scores, NameValueCollection query)
		{
			bool extra = query["extra"] == "true";
			return new JArray(scores.Select(score => new JObject(
				new JProperty("name", score.name),
				new JProperty("score", score.value),
				new JProperty("group", score.group),
				new JProperty("country", score.country),
				new JProperty("federated_id", score.federatedId),
				new JProperty("extra", extra ? score.extra : null))));
		}

		/// <summary>
		/// The product's store document with the trades offered to the game's version.
		/// </summary>
		private string Store(NameValueCollection query)
		{
			JObject store = m_Stores[Required(query, "product")] as JObject;
			Version version;
			if (store == null || !Version.TryParse(Required(query, "version"), out version))
			{
				throw new HttpAnswer(404, "no store for this product and version");
			}
			store = (JObject)store.DeepClone();
			foreach (string trades in new[] { "primaryTrades", "secondaryTrades" })
			{
				store[trades] = new JArray(store[trades].Where(trade => InVersion(version, (string)trade["minVersion"], (string)trade["maxVersion"])));
			}
			return store.ToString(Formatting.None);
		}

		private static bool InVersion(Version version, string minVersion, string maxVersion)
		{
			return (string.IsNullOrEmpty(minVersion) || version >= Version.Parse(minVersion)) && (string.IsNullOrEmpty(maxVersion) || version <= Version.Parse(maxVersion));
		}
	}
}
