// Stand-in for Unity 4's WWW (a real HTTP GET through System.Net.Http, finished over frames)
// and the AndroidJavaClass/AndroidJavaObject bridge, which dispatches by name to the C#
// stand-ins of the Java side (see Android.cs).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<HttpResponseMessage> request;
		readonly int startFrame;
		byte[] body = new byte[0];
		string failure;
		bool finished;

		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			startFrame = Engine.frameCount;
			try { request = client.GetAsync(MapHost(url)); }
			catch (Exception e) { failure = e.Message; }
		}

		// WWW_HOST_MAP ("name=host:port;...") points a host name the code uses at another server.
		static string MapHost(string url)
		{
			string map = Environment.GetEnvironmentVariable("WWW_HOST_MAP");
			Uri uri = new Uri(url);
			if (string.IsNullOrEmpty(map)) return url;
			foreach (string entry in map.Split(';'))
			{
				string[] pair = entry.Split('=');
				if (pair.Length == 2 && pair[0] == uri.Host) return uri.Scheme + "://" + pair[1] + uri.PathAndQuery;
			}
			return url;
		}

		// Done from the frame after the request went out, once the answer has come.
		public bool isDone
		{
			get
			{
				if (Engine.frameCount <= startFrame) return false;
				Finish();
				return true;
			}
		}

		void Finish()
		{
			if (finished) return;
			finished = true;
			if (request == null) return;
			try
			{
				HttpResponseMessage response = request.Result;
				body = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e) { failure = (e.InnerException ?? e).Message; }
		}

		public string error { get { Finish(); return failure; } }
		public byte[] bytes { get { Finish(); return body; } }
		public string text { get { Finish(); return System.Text.Encoding.UTF8.GetString(body); } }

		// The size comes from a PNG header; anything else gives Unity's 8x8 "?" image.
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				bool png = b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
				if (!png) return new Texture2D(8, 8);
				return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
			}
		}
	}

	public class AndroidJavaObject
	{
		internal readonly object target;

		internal AndroidJavaObject(object target) { this.target = target; }

		public void Call(string methodName, params object[] args) { Invoke(target, target.GetType(), methodName, args); }

		public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(target, target.GetType(), methodName, args)); }

		internal static object Invoke(object target, Type type, string name, object[] args)
		{
			BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in type.GetMethods(flags))
			{
				if (m.Name == name && m.GetParameters().Length == args.Length) return m.Invoke(target, args);
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + name + " in " + type.Name);
		}

		internal static T Wrap<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return value == null ? default(T) : (T)(object)new AndroidJavaObject(value);
			return (T)value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		// The Java classes the game reaches and the C# stand-ins that take their place.
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
		{
			{ "com.unity3d.player.UnityPlayer", typeof(UnityPlayer) },
		};

		readonly Type type;

		public AndroidJavaClass(string className) : base(null)
		{
			if (!classes.TryGetValue(className, out type))
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}

		public T GetStatic<T>(string fieldName)
		{
			PropertyInfo p = type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static);
			object value = p != null ? p.GetValue(null) : type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null);
			return Wrap<T>(value);
		}

		public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(null, type, methodName, args)); }
	}

	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}
}
