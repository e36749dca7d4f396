/*
 * Turns text into Unity vectors, colours and quaternions through one shared float reader.
 * TryParseStringToType picks a parser by the requested type: the vector parsers here, EnumTryParse
 * or BoolTryParse, or Convert.ChangeType for anything else. It logs any failure and hands back the
 * type's default.
 */
using System;
using System.Globalization;
using UnityEngine;

/// The value parsers: vectors, colours and quaternions are written "(x, y, z)" (the brackets keep a CSV cell whole),
/// or without the brackets.
public static partial class UtilsParse
{
	static bool FloatsTryParse(string strValue, int count, out float[] values)
	{
		values = null;
		if (string.IsNullOrEmpty(strValue))
			return false;
		// Example: " (1.5, 2) " trims to "(1.5, 2)", loses its brackets and splits into "1.5" and
		// " 2"; each part is trimmed again below.
		string[] parts = strValue.Trim().TrimStart('(').TrimEnd(')').Split(',');
		// A wrong field count fails instead of truncating, so "1,2,3" is no Vector2.
		if (parts.Length != count)
			return false;
		values = new float[count];
		for (int i = 0; i < count; i++)
		{
			// Invariant culture keeps '.' as the decimal point on any device locale; a comma could
			// never be one, since commas split the fields.
			if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
				return false;
		}
		return true;
	}

	public static bool Vector2TryParse(string strValue, out Vector2 parseVal)
	{
		float[] v;
		bool ok = FloatsTryParse(strValue, 2, out v);
		parseVal = ok ? new Vector2(v[0], v[1]) : Vector2.zero;
		return ok;
	}

	public static bool Vector3TryParse(string strValue, out Vector3 parseVal)
	{
		float[] v;
		bool ok = FloatsTryParse(strValue, 3, out v);
		parseVal = ok ? new Vector3(v[0], v[1], v[2]) : Vector3.zero;
		return ok;
	}

	public static bool ColorTryParse(string strValue, out Color parseVal)
	{
		float[] v;
		// Four fields are tried first: "(1,0,0)" fails that try, then succeeds with three, so
		// alpha becomes 1.
		bool ok = FloatsTryParse(strValue, 4, out v) || FloatsTryParse(strValue, 3, out v);
		parseVal = ok ? new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f) : Color.white;
		return ok;
	}

	public static bool Color32TryParse(string strValue, out Color32 parseVal)
	{
		float[] v;
		bool ok = FloatsTryParse(strValue, 4, out v) || FloatsTryParse(strValue, 3, out v);
		// Floats are cast straight to bytes, so components are read as 0 to 255; "(255,128,0)"
		// gets alpha 255.
		parseVal = ok ? new Color32((byte)v[0], (byte)v[1], (byte)v[2], v.Length > 3 ? (byte)v[3] : (byte)255) : new Color32(255, 255, 255, 255);
		return ok;
	}

	public static bool QuaternionTryParse(string strValue, out Quaternion parseVal)
	{
		float[] v;
		bool ok = FloatsTryParse(strValue, 4, out v);
		parseVal = ok ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.identity;
		return ok;
	}

	public static bool TryParseStringToType<T>(string strValue, out T parseVal, string errorId)
	{
		object result = null;
		bool ok;
		Type type = typeof(T);
		// Enums are checked before the other types; strings pass through unchanged, even when
		// empty.
		if (type.IsEnum)
			ok = EnumTryParse(strValue, type, out result);
		else if (type == typeof(string))
		{
			result = strValue;
			ok = true;
		}
		else if (type == typeof(bool))
		{
			bool b;
			ok = BoolTryParse(strValue, out b);
			result = b;
		}
		else if (type == typeof(Vector2))
		{
			Vector2 v;
			ok = Vector2TryParse(strValue, out v);
			result = v;
		}
		else if (type == typeof(Vector3))
		{
			Vector3 v;
			ok = Vector3TryParse(strValue, out v);
			result = v;
		}
		else if (type == typeof(Color))
		{
			Color c;
			ok = ColorTryParse(strValue, out c);
			result = c;
		}
		else if (type == typeof(Color32))
		{
			Color32 c;
			ok = Color32TryParse(strValue, out c);
			result = c;
		}
		else if (type == typeof(Quaternion))
		{
			Quaternion q;
			ok = QuaternionTryParse(strValue, out q);
			result = q;
		}
		else
		{
			try
			{
				// Numbers and other convertible types fall back here with invariant culture; any
				// exception, such as a format or overflow error, counts as a failure.
				result = Convert.ChangeType(strValue, type, CultureInfo.InvariantCulture);
				ok = true;
			}
			catch (Exception)
			{
				ok = false;
			}
		}
		if (!ok)
			Debug.Log(errorId + "parse error for: " + strValue + " and type: " + type);
		// A failure yields default(T), not the parser's own fallback: a bad Color comes back as
		// (0,0,0,0), not white.
		parseVal = ok ? (T)result : default(T);
		return ok;
	}
}
