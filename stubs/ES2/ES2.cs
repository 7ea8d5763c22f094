// Stand-in for Easy Save 2 (ES2, ES2Settings, ES2Reader, ES2Writer, ES2Internal.ES2Stream). Written from the game's
// calls (Statistics.cs). Data format, the same for files, PlayerPrefs and bytes: UTF-8 text, one tagged value a
// line, "tag\ttype\tvalue" (tag and value URI-escaped, numbers in the invariant culture, Vector2 as "x,y").
// A File location is a file of that name in Application.persistentDataPath; a PlayerPrefs location is a
// PlayerPrefs string under that name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ES2Internal;
using UnityEngine;

public class ES2Settings
{
	public enum SaveLocation { File, PlayerPrefs }

	public SaveLocation saveLocation = SaveLocation.File;
}

public static class ES2
{
	/// <summary>The name a writer made without a path saves under.</summary>
	internal const string DefaultPath = "ES2Default.txt";

	public static bool Exists (string path, ES2Settings settings) {
		return settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs
			? PlayerPrefs.HasKey (path) : File.Exists (FilePath (path));
	}

	internal static string FilePath (string path) { return Path.Combine (Application.persistentDataPath, path); }

	/// <summary>The stored text at a location, or null if there is none.</summary>
	internal static string Load (string path, ES2Settings settings) {
		if (!Exists (path, settings)) { return null; }
		return settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs
			? PlayerPrefs.GetString (path) : File.ReadAllText (FilePath (path), Encoding.UTF8);
	}

	// ---- the format ----

	internal static string Format (IEnumerable<KeyValuePair<string, string[]>> entries) {
		StringBuilder text = new StringBuilder ();
		foreach (KeyValuePair<string, string[]> e in entries) {
			// Each entry becomes a line of tab-separated text, whereas Easy Save 2 itself stores
			// data in a binary format, so data saved by the library does not match what this stub
			// reads and writes.
			text.Append (Uri.EscapeDataString (e.Key)).Append ('\t').Append (e.Value[0]).Append ('\t')
				.Append (Uri.EscapeDataString (e.Value[1])).Append ('\n');
		}
		return text.ToString ();
	}

	/// <summary>Tag to {type, value}, in the order written.</summary>
	internal static List<KeyValuePair<string, string[]>> ParseEntries (string text) {
		List<KeyValuePair<string, string[]>> entries = new List<KeyValuePair<string, string[]>> ();
		foreach (string line in text.Split ('\n')) {
			string[] parts = line.Split ('\t');
			if (parts.Length != 3) { continue; }
			entries.RemoveAll (e => e.Key == Uri.UnescapeDataString (parts[0]));
			entries.Add (new KeyValuePair<string, string[]> (Uri.UnescapeDataString (parts[0]),
				new[] { parts[1], Uri.UnescapeDataString (parts[2]) }));
		}
		return entries;
	}

	internal static string TypeName (Type type) {
		if (type == typeof (bool)) { return "bool"; }
		if (type == typeof (int)) { return "int"; }
		if (type == typeof (float)) { return "float"; }
		if (type == typeof (string)) { return "string"; }
		if (type == typeof (Vector2)) { return "Vector2"; }
		// Only bool, int, float, string and Vector2 are accepted here, whereas Easy Save 2 itself
		// also saves types such as Vector3, Color, arrays and lists, which this stub rejects with
		// NotSupportedException.
		throw new NotSupportedException ("ES2 stand-in: type " + type + " is not supported");
	}

	internal static string ToText (object value) {
		CultureInfo c = CultureInfo.InvariantCulture;
		if (value is bool) { return (bool)value ? "true" : "false"; }
		if (value is float) { return ((float)value).ToString ("R", c); }
		if (value is Vector2) { Vector2 v = (Vector2)value; return v.x.ToString ("R", c) + "," + v.y.ToString ("R", c); }
		return Convert.ToString (value, c) ?? "";
	}

	internal static object FromText (Type type, string text) {
		CultureInfo c = CultureInfo.InvariantCulture;
		if (type == typeof (bool)) { return text == "true"; }
		if (type == typeof (int)) { return int.Parse (text, c); }
		if (type == typeof (float)) { return float.Parse (text, c); }
		if (type == typeof (Vector2)) {
			string[] xy = text.Split (',');
			return new Vector2 (float.Parse (xy[0], c), float.Parse (xy[1], c));
		}
		return text;
	}
}

public class ES2Reader : IDisposable
{
	Dictionary<string, string[]> entries;

	ES2Reader (string text) {
		entries = ES2.ParseEntries (text ?? "").ToDictionary (e => e.Key, e => e.Value);
	}

	public static ES2Reader Create (string path, ES2Settings settings) {
		string text = ES2.Load (path, settings);
		if (text == null) { throw new IOException ("ES2: nothing saved at " + path); }
		return new ES2Reader (text);
	}

	public static ES2Reader Create (byte[] bytes, ES2Settings settings) {
		return new ES2Reader (Encoding.UTF8.GetString (bytes));
	}

	public T Read<T> (string tag) {
		string[] entry;
		if (entries == null) { throw new ObjectDisposedException ("ES2Reader"); }
		if (!entries.TryGetValue (tag, out entry)) { throw new KeyNotFoundException ("ES2: no data with the tag " + tag); }
		if (entry[0] != ES2.TypeName (typeof (T))) {
			throw new InvalidCastException ("ES2: the tag " + tag + " holds a " + entry[0] + ", not a " + ES2.TypeName (typeof (T)));
		}
		return (T)ES2.FromText (typeof (T), entry[1]);
	}

	public void Dispose () { entries = null; }
}

public class ES2Writer : IDisposable
{
	readonly string path;
	readonly ES2Settings settings;
	readonly List<KeyValuePair<string, string[]>> entries = new List<KeyValuePair<string, string[]>> ();
	readonly Dictionary<string, int> index = new Dictionary<string, int> ();

	/// <summary>The bytes written so far.</summary>
	public ES2Stream stream { get; private set; }

	ES2Writer (string path, ES2Settings settings) {
		this.path = path;
		this.settings = settings;
		stream = new ES2Stream (() => Encoding.UTF8.GetBytes (ES2.Format (entries)));
	}

	public static ES2Writer Create (string path, ES2Settings settings) { return new ES2Writer (path, settings); }
	public static ES2Writer Create (ES2Settings settings) { return new ES2Writer (ES2.DefaultPath, settings); }

	public void Write<T> (T value, string tag) {
		KeyValuePair<string, string[]> entry = new KeyValuePair<string, string[]> (tag, new[] { ES2.TypeName (typeof (T)), ES2.ToText (value) });
		int at;
		if (index.TryGetValue (tag, out at)) { entries[at] = entry; }
		else { index[tag] = entries.Count; entries.Add (entry); }
	}

	/// <summary>Stores the written tags at the location, keeping the other tags already there.</summary>
	public void Save () {
		List<KeyValuePair<string, string[]>> all = ES2.ParseEntries (ES2.Load (path, settings) ?? "");
		all.RemoveAll (e => index.ContainsKey (e.Key));
		all.AddRange (entries);
		string text = ES2.Format (all);
		if (settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs) { PlayerPrefs.SetString (path, text); }
		else { File.WriteAllText (ES2.FilePath (path), text, new UTF8Encoding (false)); }
	}

	public void Dispose () { }
}

namespace ES2Internal
{
	public class ES2Stream
	{
		readonly System.Func<byte[]> bytes;

		internal ES2Stream (System.Func<byte[]> bytes) { this.bytes = bytes; }

		public byte[] ReadAllBytes () { return bytes (); }
	}
}
