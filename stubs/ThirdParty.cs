// Stand-ins for outside code the game uses (Generic CRC, Prime31 iCloud, Vectrosity) that can't be had here.
using System;
using System.IO;
using UnityEngine;

public class CRCTool
{
	public enum CRCCode { CRC_CCITT, CRC16, CRC32 }

	CRCCode code = CRCCode.CRC32;

	public void Init(CRCCode code) { this.code = code; }

	public ulong crcbitbybitfast(byte[] data)
	{
		if (code == CRCCode.CRC32) return System.IO.Hashing.Crc32.HashToUInt32(data);
		uint crc;
		if (code == CRCCode.CRC16)
		{
			crc = 0;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001u : crc >> 1;
			}
			return crc;
		}
		crc = 0xFFFF;
		foreach (byte b in data)
		{
			crc ^= (uint)b << 8;
			for (int i = 0; i < 8; i++) crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021u) & 0xFFFF : (crc << 1) & 0xFFFF;
		}
		return crc;
	}
}

public static class P31CloudFile
{
	/// <summary>
	/// Files go under the local persistent data folder instead of the iCloud document store that
	/// the plugin uses.
	/// </summary>
	static string PathFor(string filename) { return Path.Combine(Application.persistentDataPath, filename); }

	public static bool writeAllBytes(string filename, byte[] bytes)
	{
		try
		{
			string path = PathFor(filename);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllBytes(path, bytes);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static byte[] readAllBytes(string filename)
	{
		string path = PathFor(filename);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	public static bool delete(string filename)
	{
		string path = PathFor(filename);
		if (!File.Exists(path)) return false;
		File.Delete(path);
		return true;
	}

	public static bool exists(string filename) { return File.Exists(PathFor(filename)); }
}

public static class iCloudBinding
{
	/// <summary>
	/// Each query answers false whatever the device, so P31CloudFileHelper always logs a missing
	/// file as not existing; the plugin asks iOS.
	/// </summary>
	public static bool isiCloudAvailable() { return false; }
	public static bool documentStoreAvailable() { return false; }
	public static bool isFileInCloud(string filename) { return false; }
}

// Vectrosity 1.x: lines are only held as data, nothing is drawn here.
public class VectorLine
{
	public string name;
	public Vector3[] points3;
	public Color color;
	public Material material;
	public float lineWidth;
	public LineType lineType;
	public Joins joins;
	public GameObject vectorObject;
	public Color[] lineColors;
	public Vector2[] lineUVs;
	public int drawCount;
	public int colorUpdateCount;
	public int uvUpdateCount;

	public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType, Joins joins)
	{
		this.name = name;
		points3 = points;
		this.color = color;
		this.material = material;
		lineWidth = width;
		this.lineType = lineType;
		this.joins = joins;
		vectorObject = new GameObject("Vector " + name);
		int segments = lineType == LineType.Discrete ? points.Length / 2 : Math.Max(points.Length - 1, 0);
		// Vectrosity keeps colours and UVs per mesh vertex: 4 for each segment (the game writes them that way).
		lineColors = new Color[segments * 4];
		lineUVs = new Vector2[segments * 4];
		for (int i = 0; i < segments; i++)
		{
			lineColors[i * 4] = lineColors[i * 4 + 1] = lineColors[i * 4 + 2] = lineColors[i * 4 + 3] = color;
			lineUVs[i * 4] = new Vector2(0f, 1f);
			lineUVs[i * 4 + 1] = new Vector2(0f, 0f);
			lineUVs[i * 4 + 2] = new Vector2(1f, 1f);
			lineUVs[i * 4 + 3] = new Vector2(1f, 0f);
		}
	}
}

public static class Vector
{
	public static void DrawLine3DViewportWidth(VectorLine line) { line.drawCount++; }
	public static void UpdateColors(VectorLine line) { line.colorUpdateCount++; }
	public static void UpdateUVs(VectorLine line) { line.uvUpdateCount++; }
}

// The game only names these namespaces in `using` lines; a placeholder type makes the namespace exist.
namespace Prime31 { internal static class NamespaceMarker {} }
namespace TinyJSON { internal static class NamespaceMarker {} }
namespace UB { internal static class NamespaceMarker {} }
namespace Utility { internal static class NamespaceMarker {} }
