/*
 * Converts text into typed values and stores them, mostly into object fields through reflection.
 * Single strings become enum, numeric, boolean, string, Unity vector, color or quaternion values,
 * delimited strings become arrays, key:value entries become dictionary entries, and
 * comma-separated tables become string grids, enum-indexed grids, dictionaries or arrays of new
 * data objects. JSON objects and CSV rows reach a field by its name and then go through
 * TryParseStringToField, which picks a parser from the field's type and hands array fields to
 * TryParseArrayToField and TryParseArrayOfType. The shared static tryParseFieldExtensionMethods
 * delegate handles field types the dispatcher does not know, so it has to be assigned before such
 * fields are parsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vexe.Runtime.Extensions;

/// For reference look at http://msdn.microsoft.com/en-us/library/system.int32.tryparse(v=vs.110).aspx
public static partial class UtilsParse
{
    /// <summary>
    /// Default separator between key and value in the single-type-parameter DictionaryParse
    /// overloads.
    /// </summary>
    public const char KeyValueDivider = ':';

    /// <summary>
    /// Split scans left to right, so at a Windows line ending the "\r\n" match starts one character
    /// before its "\n" and is consumed whole. Rows therefore carry no trailing carriage return.
    /// </summary>
    public static readonly string[] newLineSeperator = { "\n", "\r\n" };
    public static readonly char[] charNumbers = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
    
    /// <summary>
    /// Fallback for field types with no case below; it gets (target object, field, text, errorId)
    /// and returns success. When it is null, such fields are only logged and give false.
    /// </summary>
    public static Func<object, System.Reflection.FieldInfo, string, string, bool> tryParseFieldExtensionMethods;

    /// <summary>
    /// Dispatch order matters: null text returns false without a log, enums are tested first,
    /// arrays next by element type, and everything else by the field type's full name.
    /// </summary>
    public static bool TryParseStringToField(object obj, System.Reflection.FieldInfo field, string strToParse, string errorId = "")
    {
        if (strToParse == null)
        {
            return false;
        }

        // An enum's ToString gives its own type name, which no switch case below matches, so enums
        // must be caught before the switch.
        if (field.FieldType.IsEnum)
		{ 
            object val;
            if(EnumTryParse(strToParse, field.FieldType, out val))
			{
                field.SetValue(obj, val);
                return true;
            }
			else
			{
				Debug.Log(errorId + "Enum parse error for: " + strToParse + " and type: " + field.FieldType);
				return false;
			}
        }

		bool success = false;
		// Arrays of primitive or string elements are split on commas, every other element type on
		// '|'. For example, an int[] field takes "1,2,3", while a Vector3[] field separates its
		// elements with '|'.
		if(field.FieldType.IsArray)
		{
			Type elementType = field.FieldType.GetElementType();
			if(elementType != null)
			{
				// IsPrimitive also admits types such as double, long or char, which
				// TryParseArrayOfType has no branch for, so those arrays log and give false.
				if(elementType.IsPrimitive || elementType == typeof(string))
				{
					success = TryParseArrayToField(obj,field,strToParse,',', errorId);
				}
				else
				{
					success = TryParseArrayToField(obj,field,strToParse,'|', errorId);
				}
			}
		}
		else
		{
			// FieldType.ToString() yields the full type name, e.g. "System.Single" for float;
			// nullable and any unlisted types fall to the default branch.
			switch (field.FieldType.ToString()) {
			case "System.Single":
					// Floats use the invariant-culture parser, while the int, uint and byte cases
					// below use the framework overloads that follow the current culture.
					success = TryParseStringToField<float>(obj, field, strToParse, FloatTryParse, errorId);
					break;
			case "System.Int32":
					success = TryParseStringToField<int>(obj, field, strToParse, Int32.TryParse, errorId);
					break;
				case "System.UInt32":
				success = TryParseStringToField<uint>(obj, field, strToParse, UInt32.TryParse, errorId);
				break;
			case "System.Byte":
					success = TryParseStringToField<byte>(obj, field, strToParse, Byte.TryParse, errorId);
					break;
			case "UnityEngine.Vector2":
				success = TryParseStringToField<Vector2>(obj, field, strToParse, Vector2TryParse, errorId);
					break;
			case "UnityEngine.Vector3":
				success = TryParseStringToField<Vector3>(obj, field, strToParse, Vector3TryParse, errorId);
					break;
			case "UnityEngine.Color":
				success = TryParseStringToField<Color>(obj, field, strToParse, ColorTryParse, errorId);
					break;
            case "UnityEngine.Color32":
				success = TryParseStringToField<Color32>(obj, field, strToParse, Color32TryParse, errorId);
					break;
			case "UnityEngine.Quaternion":
				success = TryParseStringToField<Quaternion>(obj, field, strToParse, QuaternionTryParse, errorId);
					break;
			case "System.Boolean":
				success = TryParseStringToField<bool>(obj, field, strToParse, BoolTryParse, errorId);
					break;
			// Plain string fields are stored untrimmed, unlike string array elements, which
			// TryParseArrayOfType trims.
			case "System.String":
				field.SetValue(obj, strToParse);
				success = true;
					break;
                default:
                    if (tryParseFieldExtensionMethods != null)
                    {
                        success = tryParseFieldExtensionMethods(obj, field, strToParse, errorId);
                    }
                    else
                    {
                        Debug.Log("Parsing not supported for field type:" + field.FieldType);
                    }
                    break;
			}
		}
        return success;
    }

    /// <summary>
    /// Runs the supplied parser and boxes a successful value into the field; on failure the field
    /// keeps its old value and the log names the field, not the text.
    /// </summary>
    public static bool TryParseStringToField<T>(object obj, System.Reflection.FieldInfo field, string strToParse, TryParse<T> tryParse, string errorId = "")
    {
        T val;
        if (tryParse(strToParse, out val))
        {
            field.SetValue(obj, val);
            return true;
        }
        else
        {
            Debug.Log(errorId + "parse error for: " + field.Name + " and type: " + typeof(T));
            return false;
        }
    }

	/// <summary>
	/// A new array always replaces the field's value; a null from TryParseArrayOfType (unknown
	/// element type) leaves the field untouched and returns false.
	/// </summary>
	public static bool TryParseArrayToField(object obj, System.Reflection.FieldInfo field, string strToParse, char delimiter, string errorId = "")
	{			
		Type t = field.FieldType.GetElementType();
		System.Array array;
		array = UtilsParse.TryParseArrayOfType(t, strToParse, delimiter, errorId);

		if (array != null)
		{
			field.SetValue(obj, array);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Returns the boxed parsed value, or null after logging when the parser fails.
    /// </summary>
    static object TryParseToObject<T0>(string strToParse, TryParse<T0> tryParse, string errorId="")
	{
		T0 val;
		if(tryParse(strToParse, out val))
		{
			return val;
		}
		else
		{
			Debug.Log(errorId + "parse error for: " + strToParse + " and type: " + typeof(T0));
		}
		return null;
	}
				
	/// <summary>
	/// Only the first character decides: "1", "t" or "T" give true and any other non-empty text
	/// gives false with success. For example, "True" gives true, while "false" and "yes" give
	/// false, and only null or empty text reports failure.
	/// </summary>
	public static bool BoolTryParse(string strValue, out bool parseVal)
	{
		parseVal = false;
		if (string.IsNullOrEmpty (strValue))
			return false;
		if (strValue.Length == 0)
			return false;
		char first	= strValue [0];
        parseVal    = (first == '1' || first == 't' || first == 'T');
		return true;
	}

	/// <summary>
	/// Same first-character rule without a success flag; an empty string makes the index throw
	/// IndexOutOfRangeException.
	/// </summary>
	public static bool BoolParse(string strValue)
	{		
		char first				= strValue [0];
		return (first == '1' || first == 't' || first == 'T');
	}

	/// <summary>
	/// Enum.Parse ignores case here and also accepts numeric text, so "7" succeeds even if no
	/// member has that value. Null, empty or unknown names throw, which becomes false with enumVal
	/// null.
	/// </summary>
	public static bool EnumTryParse(string strValue, System.Type enumType, out object enumVal)
	{
		enumVal = null;
		try 
		{
			enumVal = Enum.Parse(enumType, strValue, true);
		} catch(Exception)
		{
			return false;
		}
		return true;
	}

	// The data files write decimals with a point, whatever the device's language.
	public static bool FloatTryParse(string strValue, out float parseVal)
	{
		// Float plus AllowThousands with the invariant culture turns "1,234.5" into 1234.5 and
		// accepts exponents such as "1e3". Inside float arrays the comma split happens first, so
		// group separators never reach this call there.
		return Single.TryParse(strValue, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out parseVal);
	}

	/// <summary>
	/// Identity adapter so strings fit the TryParse delegate shape wherever a parser is required.
	/// </summary>
	public static bool StringTryParse(string strValue, out string parseVal)
	{
		parseVal = strValue;
		return true;
	}
	
	public static string StringParse(string strValue)
	{
		return strValue;
	}

	/// <summary>
	/// These overloads forward with startIndex 0 and/or the full array length to the four-argument
	/// form.
	/// </summary>
	public static System.Array ParseArray<T>(string[] strsToParse, Parse<T> parse)
	{
		return UtilsParse.ParseArray<T>(0, strsToParse, strsToParse.Length, parse);
	}

	public static System.Array ParseArray<T>(string[] strsToParse, int strsLength, Parse<T> parse)
	{
		return UtilsParse.ParseArray<T>(0,strsToParse,strsLength,parse);
	}

	public static System.Array ParseArray<T>(int startIndex, string[] strsToParse, Parse<T> parse)
	{
		return UtilsParse.ParseArray<T>(startIndex, strsToParse, strsToParse.Length, parse);
	}
	
	/// <summary>
	/// The length is clamped to [0, strsToParse.Length] and the result holds strsLength -
	/// startIndex elements. For example, 5 strings with start 1 and length 10 clamp to 5 and give 4
	/// elements from indexes 1 to 4; a start past the clamped length makes CreateInstance throw.
	/// </summary>
	public static System.Array ParseArray<T>(int startIndex, string[] strsToParse, int strsLength, Parse<T> parse)
	{
		Type t;
		strsLength = Mathf.Clamp(strsLength,0,strsToParse.Length);
		
		t = typeof(T);
		System.Array arr = System.Array.CreateInstance (t, strsLength - startIndex);
		
		for(int i=0; i<arr.Length; ++i)
		{
			// Exceptions thrown by parse propagate out of the loop.
			T val = parse(strsToParse[i+startIndex]);
			arr.SetValue(val, i);
		}
		return arr;
	}
		
	public static System.Array TryParseArray<T>(string[] strsToParse, TryParse<T> tryParse, string errorId = "")
	{			
		return TryParseArray<T>(0,strsToParse,strsToParse.Length,tryParse,errorId);
	}
	
	public static System.Array TryParseArray<T>(string[] strsToParse, int strsLength, TryParse<T> tryParse, string errorId = "")
	{
		return TryParseArray<T>(0,strsToParse,strsLength,tryParse,errorId);
	}

	public static System.Array TryParseArray<T>(int startIndex, string[] strsToParse, TryParse<T> tryParse, string errorId = "")
	{			
		return TryParseArray<T>(startIndex,strsToParse,strsToParse.Length,tryParse,errorId);
	}


	/// <summary>
	/// Same sizing rule as ParseArray, but a failed element is logged and left at its default
	/// value, and the array is still returned. For example, "1","x","3" as int gives [1,0,3]; the
	/// logged index is relative to startIndex.
	/// </summary>
	public static System.Array TryParseArray<T>(int startIndex, string[] strsToParse, int strsLength, TryParse<T> tryParse, string errorId = "")
	{
		Type t;
		strsLength = Mathf.Clamp(strsLength,0,strsToParse.Length);

		t = typeof(T);
		System.Array arr = System.Array.CreateInstance (t, strsLength - startIndex);
		
		for(int i=0; i<arr.Length; ++i)
		{
			T val;
			if(tryParse(strsToParse[i+startIndex], out val))
			{
				arr.SetValue(val, i);
			}
			else
			{
				Debug.Log(errorId + "parse error for: " + i + " and type: " + typeof(T));
			}
		}
		return arr;
	}

	/// <summary>
	/// Output has the same two dimensions as the input grid; parse exceptions propagate.
	/// </summary>
	public static System.Array ParseArray<T>(string[,] strsToParse, Parse<T> parse)
	{			
		Type t;
		
		t = typeof(T);
		
		int x = strsToParse.GetLength(0);
		int y = strsToParse.GetLength(1);

		System.Array arr = System.Array.CreateInstance (t, x, y);
		
		for(int i=0; i<x; ++i)
		{
			for(int j=0; j<y;++j)
			{
				T val = parse(strsToParse[i,j]);
				arr.SetValue(val, i, j);
			}	
		}
		return arr;
	}
	
	/// <summary>
	/// Failed cells are logged with their row and column and keep the default value of T.
	/// </summary>
	public static System.Array TryParseArray<T>(string[,] strsToParse, TryParse<T> tryParse, string errorId = "")
	{			
		Type t;
		
		t = typeof(T);
		
		int x = strsToParse.GetLength(0);
		int y = strsToParse.GetLength(1);
		
		System.Array arr = System.Array.CreateInstance (t, x, y);
		
		for(int i=0; i<x; ++i)
		{
			for(int j=0; j<y;++j)
			{
				T val;
				if(tryParse(strsToParse[i,j], out val))
				{
					arr.SetValue(val, i, j);
				}
				else
				{
					Debug.Log (errorId + "parse error for: " + i + ", " + j + " and type: " + typeof(T));	
				}
			}	
		}
		return arr;
	}

	/// <summary>
	/// Attempt to parse array of type, if fail then returns null.
	/// </summary>
	/// <param name="elementType">Element type, "as if" Type t = typeof( array); t is now element type.</param>
	/// <param name="strToParse">String to parse.</param>
	/// <param name="delimiter">Delimiter.</param>
	public static System.Array TryParseArrayOfType(Type elementType, string strToParse, char delimiter, string errorId = "")
	{
		if(elementType == null)
		{
			return null;
		}

		// Splitting an empty string yields one empty element, so "" gives [""] for string arrays
		// and a one-element array holding a logged default for numeric ones.
		string[] elementsToParse 	= strToParse.Split (delimiter);
		System.Array outArr = null;
		// String elements are trimmed and the split array itself is returned. Other types are not
		// trimmed here, but the framework int and float parsers used below accept surrounding
		// white space, so "1, 2" works.
		if(elementType == typeof(string))
		{
			for(int i = 0; i < elementsToParse.Length; i++)
			{
				elementsToParse[i] = elementsToParse[i].Trim();
			}
			return elementsToParse;
		}
		else if(elementType == typeof(float))
		{
			outArr = UtilsParse.TryParseArray<float>(elementsToParse, FloatTryParse, errorId);
		}
		else if(elementType == typeof(int))
		{
			outArr = UtilsParse.TryParseArray<int>(elementsToParse, Int32.TryParse, errorId);
		}
		else if(elementType == typeof(uint))
		{
			outArr = UtilsParse.TryParseArray<uint>(elementsToParse, UInt32.TryParse, errorId);
		}
		else if(elementType == typeof(byte))
		{
			outArr = UtilsParse.TryParseArray<byte>(elementsToParse, Byte.TryParse, errorId);
		}
		else if(elementType == typeof(Vector2))
		{
			outArr = UtilsParse.TryParseArray<Vector2>(elementsToParse, UtilsParse.Vector2TryParse, errorId);
		}
		else if(elementType == typeof(Vector3))
		{
			outArr = UtilsParse.TryParseArray<Vector3>(elementsToParse, UtilsParse.Vector3TryParse, errorId);
		}
		else if(elementType == typeof(Color))
		{
			outArr = UtilsParse.TryParseArray<Color>(elementsToParse, UtilsParse.ColorTryParse, errorId);
		}
		else if(elementType == typeof(Color32))
		{
			outArr = UtilsParse.TryParseArray<Color32>(elementsToParse, UtilsParse.Color32TryParse, errorId);
		}
		else if(elementType == typeof(Quaternion))
		{
			outArr = UtilsParse.TryParseArray<Quaternion>(elementsToParse, UtilsParse.QuaternionTryParse, errorId);
		}
		else if(elementType == typeof(bool))
		{
			outArr = UtilsParse.TryParseArray<bool>(elementsToParse, UtilsParse.BoolTryParse, errorId);
		}
		else
		{
			// The null return is what makes TryParseArrayToField report false for element types
			// without a branch.
			Debug.Log("no Type: " + elementType + " as array of parse implementation");
			return null;
		}
		return outArr;
	}

	/// <summary>
	/// Each entry is cut at the first delimiter, so "a:b:c" gives key "a" and value "b:c". Entries
	/// without the delimiter, or whose key or value fails to parse, are skipped silently; a
	/// duplicate key makes Dictionary.Add throw ArgumentException.
	/// </summary>
	public static void DictionaryTryParse<TKey, TValue>(string[] keyValuePairs, TryParse<TKey> stringToKey
													 , TryParse<TValue> stringToValue, Dictionary<TKey, TValue> results, char keyValueDeliminator)
	{
		for(int i=0; i < keyValuePairs.Length; i++)
		{
			string keyValue = keyValuePairs[i];
			
			int indexOfDeliminator = keyValue.IndexOf(keyValueDeliminator);
			if(indexOfDeliminator != -1)
			{
				string key = keyValue.Substring(0, indexOfDeliminator);
				string value = keyValue.Substring(indexOfDeliminator + 1);//skips the deliminator itself
				
				TKey resultKey;
				bool canParseKey = stringToKey(key, out resultKey);
				
				TValue resultValue;
				bool canParseValue = stringToValue(value, out resultValue);
				
				if(canParseKey && canParseValue)
				{
					results.Add(resultKey, resultValue);
				}
			}
		}
	}

	/// <summary>
	/// No delimiter check: an entry without one gives IndexOf -1, and Substring(0, -1) throws
	/// ArgumentOutOfRangeException. Parser exceptions and duplicate keys also throw.
	/// </summary>
	public static void DictionaryParse<TKey, TValue>(string[] keyValuePairs, Parse<TKey> stringToKey
	                                                     , Parse<TValue> stringToValue, Dictionary<TKey, TValue> results, char keyValueDeliminator)
	{
		for(int i=0; i < keyValuePairs.Length; i++)
		{
			string keyValue = keyValuePairs[i];
			
			int indexOfDeliminator = keyValue.IndexOf(keyValueDeliminator);
			string key = keyValue.Substring(0, indexOfDeliminator);
			string value = keyValue.Substring(indexOfDeliminator + 1);//skips the deliminator itself
			
			TKey resultKey = stringToKey(key);
				
			TValue resultValue = stringToValue(value);

			
			results.Add(resultKey, resultValue);
		}
	}

	/// <summary>
	/// Dictionary<string, Type>
/*	
	a : 1.1
	b : 2.1
	...
*/
	
	public static void DictionaryParse<TValue>(string[] keyValuePairs, Parse<TValue> stringToValue, Dictionary<string, TValue> results, char keyValueDeliminator = KeyValueDivider)
	{
		// Keys are kept untrimmed, so "a : 1.1" gives key "a " and value " 1.1", and stringToValue
		// must tolerate the leading space.
		for(int i=0; i < keyValuePairs.Length; i++)
		{
			string keyValue = keyValuePairs[i];
			
			int indexOfDeliminator = keyValue.IndexOf(keyValueDeliminator);
			string key = keyValue.Substring(0, indexOfDeliminator);
			string value = keyValue.Substring(indexOfDeliminator + 1);//skips the deliminator itself
			
			TValue resultValue = stringToValue(value);
			
			
			results.Add(key, resultValue);
		}
	}

	/// <summary>
	/// Dictionary<TKey, string>
	/*
	1.0: a
	-1.05: b
	 */

	public static void DictionaryParse<TKey>(string[] keyValuePairs, Parse<TKey> stringToKey, Dictionary<TKey, string> results, char keyValueDeliminator = KeyValueDivider)
	{
		// The value text is stored as is, including any space after the delimiter.
		for(int i=0; i < keyValuePairs.Length; i++)
		{
			string keyValue = keyValuePairs[i];
			
			int indexOfDeliminator = keyValue.IndexOf(keyValueDeliminator);
			string key = keyValue.Substring(0, indexOfDeliminator);
			string value = keyValue.Substring(indexOfDeliminator + 1);//skips the deliminator itself
			
			TKey resultKey = stringToKey(key);

			results.Add(resultKey, value);
		}
	}

	/// <summary>
	/// Empty lines are dropped before indexing, so dataStartRow counts non-empty lines only. Each
	/// row contributes one pair, its rowHeadersColumn cell as key and its dataStartColumn cell as
	/// value, and all other cells are ignored. A row that fails is logged and skipped with success
	/// set to false, later rows still load, and a duplicate key throws.
	/// </summary>
	public static bool TryParseKeyValueCsv<TKey, TValue>(TextAsset csvfile, CsvReadParams readParams, Dictionary<TKey, TValue> results)
	{
		bool success = true;

		string[] rows = csvfile.text.Split (newLineSeperator, StringSplitOptions.RemoveEmptyEntries);
		for(int i= readParams.dataStartRow; i < rows.Length; i++)
		{
			string[] row = rows[i].SplitIgnore(',', readParams.ignoreStart, readParams.ignoreEnd);

			{
				// row headers:
				string rowHeader = row[readParams.rowHeadersColumn];
				TKey key;
				if(!TryParseStringToType(rowHeader, out key, csvfile.name))
				{
					Debug.LogError("Couldn't parse " + rowHeader + " as type " + typeof(TKey));
					success = false;
					continue;
				}

				string value = row[readParams.dataStartColumn];
				TValue val;
				if(!TryParseStringToType(value, out val, csvfile.name))
				{
					Debug.LogError("Couldn't parse " + value + " as type " + typeof(TKey));
					success = false;
					continue;
				}
				results.Add(key, val);
			}
		}
		return success;
	}
	/// <summary>
	/// Same row handling as the TextAsset overload, with an empty error id passed to
	/// TryParseStringToType.
	/// </summary>
	public static bool TryParseKeyValueCsv<TKey, TValue>(string csvText, CsvReadParams readParams, Dictionary<TKey, TValue> results)
	{
		bool success = true;

		string[] rows = csvText.Split (newLineSeperator, StringSplitOptions.RemoveEmptyEntries);
		for(int i= readParams.dataStartRow; i < rows.Length; i++)
		{
			string[] row = rows[i].SplitIgnore(',', readParams.ignoreStart, readParams.ignoreEnd);
			
			{
				// row headers:
				string rowHeader = row[readParams.rowHeadersColumn];
				TKey key;
				if(!TryParseStringToType(rowHeader, out key, string.Empty))
				{
					Debug.LogError("Couldn't parse " + rowHeader + " as type " + typeof(TKey));
					success = false;
					continue;
				}
				
				string value = row[readParams.dataStartColumn];
				TValue val;
				if(!TryParseStringToType(value, out val, string.Empty))
				{
					Debug.LogError("Couldn't parse " + value + " as type " + typeof(TKey));
					success = false;
					continue;
				}
				results.Add(key, val);
			}
		}
		return success;
	}
	/// <summary>
	/// Same row handling, but the caller supplies both parsers instead of TryParseStringToType.
	/// </summary>
	public static bool TryParseKeyValueCsv<TKey, TValue>(string csvText, CsvReadParams readParams, Dictionary<TKey, TValue> results, TryParse<TKey> stringToKey, TryParse<TValue> stringToValue)
	{
		bool success = true;
		
		string[] rows = csvText.Split (newLineSeperator, StringSplitOptions.RemoveEmptyEntries);
		for(int i= readParams.dataStartRow; i < rows.Length; i++)
		{
			string[] row = rows[i].SplitIgnore(',', readParams.ignoreStart, readParams.ignoreEnd);
			
			{
				// row headers:
				string rowHeader = row[readParams.rowHeadersColumn];
				TKey key;
				if(!stringToKey(rowHeader, out key))
				{
					Debug.LogError("Couldn't parse " + rowHeader + " as type " + typeof(TKey));
					success = false;
					continue;
				}
				
				string value = row[readParams.dataStartColumn];
				TValue val;
				if(!stringToValue(value, out val))
				{
					Debug.LogError("Couldn't parse " + value + " as type " + typeof(TKey));
					success = false;
					continue;
				}
				results.Add(key, val);
			}
		}
		return success;
	}
	
	
	/// <summary>
	/// The grid width comes from the header row: header "id,a,b" with dataStartColumn 1 gives two
	/// data columns. A data row with fewer cells leaves nulls, and one with more cells than the
	/// header overruns the grid and throws.
	/// </summary>
	public static string[,] ParseCsvFromString(string text, out string[] rowHeaders, out string[] columnHeaders
	                                           , CsvReadParams info)
	{
		string[] rows 	= text.Split (newLineSeperator, StringSplitOptions.RemoveEmptyEntries); 
		
		
		string[] columns 	= rows[info.columnHeadersRow].SplitIgnore(',', info.ignoreStart, info.ignoreEnd);
		columnHeaders 	= Utils.ArrayCopyNew (info.dataStartColumn, columns); 
		
		int rowsLength 	= rows.Length - info.dataStartRow;
		int colLength		= columns.Length - info.dataStartColumn;
		
		rowHeaders			= new string[rowsLength];	
		string[,] results	= new string[rowsLength, colLength];
		
		// j numbers the output rows from 0 while i walks the source rows from dataStartRow.
		for(int j= 0, i= info.dataStartRow; i < rows.Length; i++, j++)
		{
			string[] row = rows[i].SplitIgnore(',', info.ignoreStart, info.ignoreEnd);
			rowHeaders[j] = row[info.rowHeadersColumn];
			int colIndx = 0;
			for(int m = info.dataStartColumn; m < row.Length; m++)
			{
				results[j, colIndx]	= row[m];	
				colIndx++;	
			}
		}
		return results;
	}
	
    /// <summary>
    /// Reads the whole file synchronously, then parses it as a string.
    /// </summary>
    public static T[,] ParseCsvEnumFromFile<T>(string filePath, int enumSize, Type typeOfEnum, CsvReadParams info, Parse<T> parseFunc)
	{
		string text = System.IO.File.ReadAllText(filePath);
		return ParseCsvEnumFromString(text, enumSize, typeOfEnum, info, parseFunc);
	}
	
    /// <summary>
    /// Unlike the other CSV readers, blank lines are kept, so columnHeadersRow and dataStartRow
    /// index raw lines.
    /// </summary>
    public static T[,] ParseCsvEnumFromString<T>(string text, int enumSize, Type typeOfEnum, CsvReadParams info, Parse<T> parseFunc)
	{			
		string[] rows 		= text.Split (newLineSeperator, StringSplitOptions.None); 
		
		string[] columns 	= rows[info.columnHeadersRow].SplitIgnore(',', info.ignoreStart, info.ignoreEnd);
		
		// Cells are placed by the numeric value of their row and column enum headers, so every
		// parsed value must lie in 0 to enumSize-1. For example, with enum {A,B,C} and enumSize 3,
		// row "B" and column "C" land in results[1,2]; cells never matched keep default(T).
		T[,] results		= new T[enumSize, enumSize];
				
		for(int i= info.dataStartRow; i < rows.Length; i++)
		{
			string[] row = rows[i].SplitIgnore(',', info.ignoreStart, info.ignoreEnd);

			object rowObj;
            // Rows whose header is not an enum name are skipped entirely, as are columns whose
            // header is not one below.
            if(!EnumTryParse(row[info.rowHeadersColumn], typeOfEnum, out rowObj))
			{
				continue;
			}
			// Unboxing with (int) requires the enum's underlying type to be int; any other
			// underlying type throws InvalidCastException.
			int rowObjIndex 	= (int) rowObj;
			for(int m = info.dataStartColumn; m < row.Length; m++)
			{	
	
				object colObj;
				if (!EnumTryParse(columns[m], typeOfEnum, out colObj))
				{
					continue;
				}
				int colObjIndex 		= (int) colObj;
				T valueAsFloat			= parseFunc(row[m]) ;
				results[rowObjIndex, colObjIndex]	= valueAsFloat;
			}
		}
		return results;
	}
		

	/// <summary>
	/// Attempts to parse json textAsset into a new T object. Returns the new T object even if the json text is missing or incorrect.
	/// </summary>
	/// <returns>The object parse.</returns>
	/// <param name="jsonText">Json text.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T JsonObjectParse<T>(TextAsset jsonText) where T : class, new()
	{
		// A new T is created first and returned even on failure, so callers get an object with
		// only the parsed fields set.
		T result 	= new T();
		// UnityEngine.Object's bool conversion is false for a null or destroyed asset.
		if(jsonText)
		{
			object json = MiniJSON.jsonDecode (jsonText.text);
			
			// The success flag reflects the most recent decode, so it has to be read right after
			// jsonDecode.
			if(!MiniJSON.lastDecodeSuccessful())
			{
				Debug.LogError("Couldn't parse " + jsonText + " Json decoding not successful. Did you forget to include the Class name?");
				return result;
			}
			
			UtilsJsonFields<T>(json, result, jsonText.ToString());
		}
		else
		{
			Debug.LogError("Found null TextAsset when trying to parse json.");
		}
		return result;
	}

	/// <summary>
	/// For a JSON object, each public instance field is matched by key with Hashtable's default
	/// case-sensitive lookup. For a JSON array, the method recurses into the first element; any
	/// other shape changes nothing.
	/// </summary>
	static void UtilsJsonFields<T>(object json, T resultObj, string errIdStr) where T : class
	{
		System.Collections.Hashtable objHash 	= json as System.Collections.Hashtable;
		
		if(objHash != null)
		{
			System.Reflection.FieldInfo[] assignFields = typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			
			foreach(System.Reflection.FieldInfo fieldInfo in assignFields)
			{
				string fieldName = fieldInfo.Name;

				if (objHash.ContainsKey (fieldName)) {
					object objContent = objHash[fieldName];
					// Only string values are parsed; numbers, booleans and nested objects fail the
					// cast and leave the field unchanged.
					string strToParse = objContent as string;						
					if (strToParse != null) {
						UtilsParse.TryParseStringToField (resultObj, fieldInfo, strToParse, errIdStr);
					}
				}
			}
		}
		else 
		{
			System.Collections.ArrayList objHashArr 	= json as System.Collections.ArrayList;
			if(objHashArr != null && objHashArr.Count > 0)
			{
				// With [{"a":"1"},{"a":"2"}], field a is set from "1" and later elements are
				// ignored.
				object innerObjectHash = objHashArr[0];
				UtilsJsonFields(innerObjectHash, resultObj, errIdStr);
			}
		}
	}

	/// <summary>
	/// Creates one T per data row; the row header goes to a field looked up under the name
	/// "RowHeader", and each cell from dataStartColumn goes to the field named by its column
	/// header. Names with no matching field are skipped without a log.
	/// </summary>
	public static T[] ParseCsvFromStringToDataObjects<T>(string text, CsvReadParams readParams, string errorId = "") where T : new()
	{
		string[] rows 	= text.Split (newLineSeperator, StringSplitOptions.RemoveEmptyEntries);

		string[] columns 	= rows[readParams.columnHeadersRow].SplitIgnore(',', readParams.ignoreStart, readParams.ignoreEnd);

		// Empty lines were removed by the split, so this counts non-empty data lines.
		int rowsLength 	= rows.Length - readParams.dataStartRow;

		T[] results		= new T[rowsLength];
		// The field list is read once and reused for every row and cell lookup.
		System.Reflection.FieldInfo[] objFields = typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

		for(int j= 0, i= readParams.dataStartRow; i < rows.Length; i++, j++)
		{
			string[] row = rows[i].SplitIgnore(',', readParams.ignoreStart, readParams.ignoreEnd);
			T dataObject = new T();
			results[j] = dataObject;

			// row headers:
			string rowHeader = row[readParams.rowHeadersColumn];
			TryParseStringToField(dataObject, objFields, "RowHeader", rowHeader, string.Empty);

			for(int m = readParams.dataStartColumn; m < row.Length; m++)
			{
				TryParseStringToField(dataObject, objFields, columns[m], row[m], string.Empty);
			}
		}
		return results;
	}

	/// <summary>
	/// Attempts to set the field named fieldName in obj by parsing strToParse.
	/// </summary>
	/// <returns><c>true</c> if fieldName was set succesfully <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>
	/// <param name="objFields">Fields to have modified.</param>
	/// <param name="fieldName">Name of the field.</param>
	/// <param name="strToParse">String to parse.</param>
	/// <param name="errorId">Error identifier to write to the console</param>
	public static bool TryParseStringToField(object obj, System.Reflection.FieldInfo[] objFields, string fieldName, string strToParse, string errorId = "")
	{
		// FindIndexIgnoreCase gets the fields, the wanted name and a selector for each field's
		// Name; -1 means no match, which returns false without logging.
		int fieldIndex = Utils.FindIndexIgnoreCase (objFields, fieldName, x => x.Name);
		
		if(fieldIndex == -1)
		{
			return false;
		}
		
		System.Reflection.FieldInfo fieldInfo = objFields[fieldIndex];
		
		return UtilsParse.TryParseStringToField(obj, fieldInfo, strToParse, errorId);
	}
}
