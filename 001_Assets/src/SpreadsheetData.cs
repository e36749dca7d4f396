using System;
using System.Reflection;
using UnityEngine;

public class CsvReadParams
{
	public int dataStartRow;
	public int dataStartColumn;
	public int rowHeadersColumn;
	public int columnHeadersRow;

	public char ignoreStart = '(', ignoreEnd = ')';

	public CsvReadParams(int dataStartRowIndex = 1, int dataStartColumnIndex = 1, int rowHeadersColumnIndex = 0, int columnHeadersRowIndex = 0)
	{
		dataStartRow = dataStartRowIndex;
		dataStartColumn = dataStartColumnIndex;
		rowHeadersColumn = rowHeadersColumnIndex;
		columnHeadersRow = columnHeadersRowIndex;
	}
}
public class SpreadsheetData
{
	public string[] rowEntries;
	public string[] colEntries;
	public string [,] dataEntries;
	public string file;

	public SpreadsheetData()
	{
	}

	public static SpreadsheetData ParseCsvAsset(TextAsset asset)
	{
		var dataToFill = new SpreadsheetData() { file = asset.name };
		// The substitution runs before ParseCsvFromString splits the text, so the replaced
		// characters are split on like ordinary commas and newlines.
		string text = asset.text.Replace("┖", ",").Replace("就", "\n"); //since multiple lines aren't allowed for a cell(path is usually a cell), and comma usage would cause a column split, the only alternative for CSV a-la excel is the unicode-sibstituion magic, will keep it consistent.
		// Column headers come from the first non-empty line and row names from its first cell;
		// data starts at the third non-empty line and second column, so the second line is
		// skipped.
		ParseCsvFromString(text, new CsvReadParams(2,1,0,0), dataToFill);
		return dataToFill;
	}

	public static bool TryParseCsvAsset(TextAsset asset, out SpreadsheetData sheet)
	{
		try
		{
			// Any exception from the parse, such as a missing header line or a row longer than the
			// header, is caught here and reported as false with a null sheet.
			sheet = ParseCsvAsset(asset);
			return true;
		}
		catch (Exception)
		{
			sheet = null;
			return false;
		}
	}
	
	public static void ParseCsvFromString(string text, CsvReadParams readParams, SpreadsheetData resultSheet)
	{
		// Empty lines are dropped before any row index is applied, so the CsvReadParams row
		// indices count only non-empty lines.
		string[] lines = text.Split(UtilsParse.newLineSeperator, StringSplitOptions.RemoveEmptyEntries);
		string[] columnHeaders = Utils.SplitIgnore(lines[readParams.columnHeadersRow], ',', readParams.ignoreStart, readParams.ignoreEnd, true);
		// FillObject uses indices into colEntries directly as dataEntries columns, so this array
		// has to line up with the data columns.
		resultSheet.colEntries = Utils.ArrayCopyNew(readParams.dataStartColumn, columnHeaders);
		// For example, 5 non-empty lines with dataStartRow 2 give 3 rows, and a 4-cell header with
		// dataStartColumn 1 gives 3 columns.
		int rows = lines.Length - readParams.dataStartRow;
		int columns = columnHeaders.Length - readParams.dataStartColumn;
		resultSheet.rowEntries = new string[rows];
		resultSheet.dataEntries = new string[rows, columns];
		int resultLine = 0;
		for (int line = readParams.dataStartRow; line < lines.Length; line++)
		{
			string[] entries = Utils.SplitIgnore(lines[line], ',', readParams.ignoreStart, readParams.ignoreEnd, true);
			resultSheet.rowEntries[resultLine] = entries[readParams.rowHeadersColumn];
			int resultColumn = 0;
			// Column count comes from each row, not the header: a shorter row leaves its trailing
			// cells null, and a longer one writes past the array and throws
			// IndexOutOfRangeException.
			for (int column = readParams.dataStartColumn; column < entries.Length; column++)
			{
				resultSheet.dataEntries[resultLine, resultColumn] = entries[column];
				resultColumn++;
			}
			resultLine++;
		}
	}
	
	public int GetColumnIndexByName(string colName)
	{
		for (int i = 0; i < colEntries.Length; i++)
		{
			if (Utils.EqualIgnoreCase(colEntries[i], colName))
				return i;
		}
		// Throws rather than returning -1, unlike the FindIndexIgnoreCase lookups FillObject uses.
		throw new IndexOutOfRangeException("Can't find " + colName);
	}
	
	public void FillObject(string entryName, object data, bool notifyNonExistantMembers = false)
	{
		int row = Utils.FindIndexIgnoreCase(rowEntries, entryName);
		// An unknown entry is logged and the object is left untouched.
		if (row == -1) 
		{
			Debug.LogError(entryName + " not found in " + file);
			return;
		}
		// Only public instance fields are filled; properties and non-public fields are ignored.
		var dataFields = data.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
		for (int i = 0; i < dataFields.Length; i++)
		{
			var f = dataFields[i];
			string fieldName = f.Name;
			int column = Utils.FindIndexIgnoreCase(colEntries, fieldName);
			if (column == -1)
			{
				// A string field called name in any case, with no matching column, receives the
				// row name instead.
				if (f.FieldType == typeof(string) && Utils.EqualIgnoreCase(fieldName, "name"))
					f.SetValue(data, entryName);
				else if (notifyNonExistantMembers) Debug.Log(data.GetType().Name + "." + f.Name + " not present in " + file + " by " + entryName);
				continue;
			}
			string dataEntry = dataEntries[row, column];
			// The parse result is not checked; the file and entry name are passed along as a label
			// for this cell.
			UtilsParse.TryParseStringToField(data, f, dataEntry, file + " " + entryName);
		}
	}
}

/// <summary>
/// Same layout as SpreadsheetData, but each header and cell is converted through caller-supplied
/// TryParse delegates; rowEntries and dataEntries share the row index.
/// </summary>
public class ParsedSpreadsheetData<TRow,TCol,TData>
{
	public TRow[] rowEntries;
	public TCol[] colEntries;
	public TData[,] dataEntries;

	public class TryParseParams
	{
		public TryParse<TRow> rowTryParse;
		public TryParse<TCol> colTryParse;
		public TryParse<TData> dataTryParse;

		public static TryParseParams Create(TryParse<TRow> rowParse, TryParse<TCol> colParse, TryParse<TData> dataParse)
		{
			return new TryParseParams() { rowTryParse = rowParse, colTryParse = colParse, dataTryParse = dataParse };
		}
	}

	public static ParsedSpreadsheetData<TRow,TCol,TData> TryParseCsvAsset(TextAsset asset, TryParseParams parseParams)
	{
		var result = new ParsedSpreadsheetData<TRow,TCol,TData>();
		// Unlike SpreadsheetData.ParseCsvAsset, no character substitution is done, and despite the
		// name, exceptions from splitting or indexing are not caught here.
		TryParseCsvFromString(asset.text, new CsvReadParams(2,1,0,0), result, parseParams);
		return result;
	}
	
	public static void TryParseCsvFromString(string text, CsvReadParams readParams, ParsedSpreadsheetData<TRow,TCol,TData> resultSheet, TryParseParams parseParams)
	{
		string[] lines = text.Split(UtilsParse.newLineSeperator, StringSplitOptions.RemoveEmptyEntries);
		string[] columnHeaders = Utils.SplitIgnore(lines[readParams.columnHeadersRow], ',', readParams.ignoreStart, readParams.ignoreEnd, true);
		resultSheet.colEntries = (TCol[])UtilsParse.TryParseArray(readParams.dataStartColumn, columnHeaders, parseParams.colTryParse, string.Empty);
		int rows = lines.Length - readParams.dataStartRow;
		int columns = columnHeaders.Length - readParams.dataStartColumn;
		resultSheet.rowEntries = new TRow[rows];
		resultSheet.dataEntries = new TData[rows, columns];
		int resultLine = 0;
		for (int line = readParams.dataStartRow; line < lines.Length; line++)
		{
			string[] entries = Utils.SplitIgnore(lines[line], ',', readParams.ignoreStart, readParams.ignoreEnd, true);
			string rowName = entries[readParams.rowHeadersColumn];
			// If a row name fails to parse, that slot keeps default(TRow), but its data cells are
			// still read.
			if (parseParams.rowTryParse(rowName, out var row))
				resultSheet.rowEntries[resultLine] = row;
			int resultColumn = 0;
			for (int column = readParams.dataStartColumn; column < entries.Length; column++)
			{
				string dataEntry = entries[column];
				// Cells that fail to parse stay default(TData), and later cells still advance
				// resultColumn, so column positions stay aligned with colEntries.
				if (parseParams.dataTryParse(dataEntry, out var data))
					resultSheet.dataEntries[resultLine, resultColumn] = data;
				resultColumn++;
			}
			resultLine++;
		}
	}
}
