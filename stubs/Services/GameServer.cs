// Stand-in for the game's server (game-server.example): login.php, friend_list.php and rank.php,
// answered in the shapes the game parses from players kept in memory by uid and fid. It listens
// on a free port of 127.0.0.1, and Start points the game's host name at it (WWW_HOST_MAP). The
// stand-in Facebook friends who have the game start as players; a uid it does not know becomes a
// new player under that uid.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class GameServer
{
	class Player
	{
		public string uid, fid = string.Empty;
		public int level = 1, exp, gold, selectedAnimal, score, animal;
		public int[] boost = new int[4];
		public int[] animals = { 1, 0, 0, 0, 0, 0, 0, 0 };
		public int[] daily = { 0, 0 };
		public readonly List<string> friends = new List<string>();
	}

	static readonly List<Player> players = new List<Player>();
	// The requests answered, path and query, in order.
	public static readonly List<string> requests = new List<string>();
	static HttpListener listener;
	static int nextUid = 2000001;

	public static void Start()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		lock (players)
		{
			players.Add(new Player { uid = "900002", fid = "1000002", level = 7, exp = 40, gold = 1200, selectedAnimal = 2, score = 54000, animal = 2,
				boost = new[] { 2, 0, 1, 0 }, animals = new[] { 1, 3, 2, 9, 0, 0, 0, 0 }, daily = new[] { 3, 5 } });
			players.Add(new Player { uid = "900003", fid = "1000003", level = 4, score = 31000, animal = 1 });
		}
		Environment.SetEnvironmentVariable("WWW_HOST_MAP", "game-server.example=127.0.0.1:" + port);
		HttpListener mine = listener;
		Task.Run(() => Serve(mine));
	}

	public static void Stop()
	{
		if (listener != null) listener.Close();
		listener = null;
		lock (players)
		{
			players.Clear();
			requests.Clear();
		}
	}

	static void Serve(HttpListener l)
	{
		while (l.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); }
			catch (Exception) { return; }
			string body;
			lock (players)
			{
				requests.Add(ctx.Request.Url.PathAndQuery);
				body = Answer(ctx.Request.Url.AbsolutePath.Trim('/'), ctx.Request.QueryString);
			}
			ctx.Response.StatusCode = body == null ? 404 : 200;
			byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	static string Answer(string path, NameValueCollection q)
	{
		string cmd = q["cmd"], uid = q["uid"] ?? string.Empty;
		if (path == "login.php")
		{
			Player p = cmd == "1" ? ByFid(q["fid"]) ?? ByUid(uid) : ByUid(uid);
			if (p == null)
			{
				p = new Player { uid = uid.Length > 0 ? uid : "" + nextUid++ };
				players.Add(p);
			}
			if (cmd == "1") p.fid = q["fid"];
			return PlayerJson(p);
		}
		Player me = ByFid(uid);
		if (path == "friend_list.php" && cmd == "0")
		{
			List<string> quoted = new List<string>();
			if (me != null) foreach (string f in me.friends) quoted.Add("\"" + f + "\"");
			return "[" + string.Join(",", quoted) + "]";
		}
		if (path == "friend_list.php" && cmd == "1")
		{
			if (me == null) return "{\"result\":\"fail\"}";
			foreach (string f in (q["fuids"] ?? string.Empty).Split(','))
			{
				if (f.Length > 0 && !me.friends.Contains(f)) me.friends.Add(f);
			}
			return "{\"result\":\"ok\"}";
		}
		if (path == "rank.php" && cmd == "0")
		{
			List<string> rows = new List<string>();
			List<string> fids = new List<string> { uid };
			if (me != null) fids.AddRange(me.friends);
			foreach (string f in fids)
			{
				Player p = ByFid(f);
				if (p != null) rows.Add("{\"u\":\"" + p.fid + "\",\"s\":\"" + p.score + "\",\"a\":\"" + p.animal + "\",\"l\":\"" + p.level + "\"}");
			}
			return "[" + string.Join(",", rows) + "]";
		}
		return null;
	}

	static Player ByUid(string uid) { return uid.Length == 0 ? null : players.Find(p => p.uid == uid); }

	static Player ByFid(string fid) { return string.IsNullOrEmpty(fid) ? null : players.Find(p => p.fid == fid); }

	static string PlayerJson(Player p)
	{
		return "{\"uid\":\"" + p.uid + "\",\"level\":\"" + p.level + "\",\"exp\":\"" + p.exp + "\",\"gold\":\"" + p.gold +
			"\",\"selected_animal\":\"" + p.selectedAnimal + "\",\"score\":\"" + p.score + "\",\"animal\":\"" + p.animal +
			"\",\"boost\":\"[" + string.Join(",", p.boost) + "]\",\"animals\":\"[" + string.Join(",", p.animals) +
			"]\",\"daily\":\"[" + string.Join(",", p.daily) + "]\"}";
	}
}
