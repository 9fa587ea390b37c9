using System;

/// <summary>
/// A thin wrapper around a ExcelCell data structure, that is often just basically a row 
/// in the Excel File with the column header.
/// Table<TableFormat> handles using this object to build its data members.
/// </summary>
public class ExcelRow
{
    private UberDictionary<string, ExcelCell> Data;
    private string m_resourceName;

    public ExcelRow( UberDictionary<string, ExcelCell> rowData, string resourceName )
    {
        Data = rowData;
        m_resourceName = resourceName;
    }

    public bool HasColumn( string columnHeader )
    {
        return Data.ContainsKey( columnHeader );
    }

    /// <summary>
    /// A missing column is reported and returns null. The implicit conversions read from the cell,
    /// so check HasColumn first for optional columns.
    /// </summary>
    public ExcelCell this[string indexer]
    {
        get
        {
            if ( Data.ContainsKey( indexer ) )
                return Data[indexer];
            else
            {
                GuiManager.ErrorMessage( "Trying to access cell data for a column [" + indexer + "] that wasn't in the sheet: " + m_resourceName );
                return null;
            }
        }
    }

    public override string ToString()
    {
        string t = string.Empty;

        int cells = 0;
        foreach ( string k in Data.Keys )
        {
            t += "[" + k.ToUpper() + ": " + (string)Data[k] + "]";
            if ( Data[k].ToString() != string.Empty ) cells++;
        }

        // The summary counts only non-empty cells, for example "(3 of 5 filled)".
        t = "(" + cells + " of " + Data.Keys.Count + " filled)" + t;

        return t;
    }
}
