using System;

/// <summary>
/// Represents a single cell from an Excel File that stores as a string.
/// All a ExcelCell is is a wrapper that allows for easy conversion to the 
/// types we need with easy debugging around them.
/// </summary>
public class ExcelCell
{
    private string cellData;
    
	/// <summary>
	/// This data will need to be populated if you are going to do a lot of debugging
	/// against us, since it makes it easier to know where problems could actually happen.
	/// </summary>
	public string ColumnHeader = "(unknown)";

    public ExcelCell()
    {
        cellData = string.Empty;
    }

    public ExcelCell( string data )
    {
        cellData = data;
    }

    public ExcelCell( string data, string columnHeaderForThisCell )
    {
        cellData = data;
        ColumnHeader = columnHeaderForThisCell;
    }

    public bool HasValue
    {
        get { return cellData != string.Empty; }
    }

    public static implicit operator string( ExcelCell cell )
    {
        return cell.cellData;
    }

    public string String()
    {
        return cellData;
    }

    public static implicit operator string[] ( ExcelCell cell )
    {
        return cell.StringArray();
    }

    public string[] StringArray()
    {
        try
        {
            if ( cellData == string.Empty )
                return null;

            // Each entry is trimmed, so "a, b ,c" gives ["a","b","c"]. An empty cell gives null,
            // not an empty array.
            string[] values = cellData.Split( new char[]{ ',' } );
            for ( int i = 0; i < values.Length; ++i )
                values[i] = values[i].Trim();

            return values;
        }
        catch ( System.Exception e )
        {
            GuiManager.ErrorMessage( e, "Error in ExcelCell::StringList(). Trying to convert:\n\n   " + cellData + "\n\n...to a String List under row " + ColumnHeader + "." );
            return null;
        }
    }

    public T Enum<T>()
    {
        return Globals.GetEnumValue<T>( cellData );
    }

    /// <summary>
    /// Removes all spaces. Used as a convenience function for data tables
    /// where we use spaces in enum names so the excel sheet can be more readable
    /// but the enum type can't have spaces.
    /// </summary>
    public string StringNoSpaces()
    {
        return cellData.Replace( " ", string.Empty );
    }

    public static implicit operator int( ExcelCell cell )
    {
        return cell.Int32();
    }

    public int Int32()
    {
        try
        {
            // An empty cell reads as 0. A cell that fails to parse is reported and also returns 0.
            if ( cellData == string.Empty ) 
                return 0;

            return System.Convert.ToInt32( cellData );
        }
        catch ( System.Exception e )
        {
            GuiManager.ErrorMessage( e, "Error in ExcelCell::Int32(). Trying to convert:\n\n   " + cellData + "\n\n...to an Int32 under row " + ColumnHeader + "." );
            return 0;
        }
    }

    public static implicit operator float( ExcelCell cell )
    {
        return cell.Float();
    }

    public float Float()
    {
        try
        {
            if ( cellData == string.Empty )
                return 0f;

            // Convert.ToSingle parses with the current culture's number format.
            return System.Convert.ToSingle( cellData );
        }
        catch ( System.Exception e )
        {
            GuiManager.ErrorMessage( e, "Error in ExcelCell::Float(). Trying to convert:\n\n   " + cellData + "\n\n...to a float under row " + ColumnHeader + "." );
            return 0f;
        }
    }

    private static char[] k_splitListChars = new char[]{ ',' };

    public static implicit operator RangeI( ExcelCell cell )
    {
        return cell.RangeI();
    }

    public RangeI RangeI()
    {
        try
        {
            if ( cellData == string.Empty )
                return null;

            // One number gives a range from that number to itself ("5" is 5..5). Two give
            // start..end ("2,7"). Three or more are reported and return null.
            string[] convertedValues = cellData.Split( k_splitListChars );
            if ( convertedValues.Length > 2 )
            {
                GuiManager.ErrorMessage( "Error in ExcelCell::RangeI(). Trying to convert:\n\n   " + cellData + "\n\n...to a RangeI. This expects 1 or 2 numbers, but it got " + convertedValues.Length + ".  Under row " + ColumnHeader + "." );
                return null;
            }

            int start = System.Convert.ToInt32( convertedValues[0] );
            int end = ( convertedValues.Length == 1 ) ? start : System.Convert.ToInt32( convertedValues[1] );
            return new RangeI( start, end );
        }
        catch ( System.Exception e )
        {
            GuiManager.ErrorMessage( e, "Error in ExcelCell::RangeI(). Trying to convert:\n\n   " + cellData + "\n\n...to a RangeI under row " + ColumnHeader + "." );
            return null;
        }
    }

    public static implicit operator RangeF( ExcelCell cell )
    {
        return cell.RangeF();
    }

    public RangeF RangeF()
    {
        try
        {
            if ( cellData == string.Empty )
                return null;

            string[] convertedValues = cellData.Split( k_splitListChars );
            if ( convertedValues.Length > 2 )
            {
                GuiManager.ErrorMessage( "Error in ExcelCell::RangeF(). Trying to convert:\n\n   " + cellData + "\n\n...to a RangeF. This expects 1 or 2 numbers, but it got " + convertedValues.Length + ". Under row " + ColumnHeader + "." );
                return null;
            }

            // Like RangeI, a single value becomes both ends of the range.
            float start = System.Convert.ToSingle( convertedValues[0] );
            float end = ( convertedValues.Length == 1 ) ? start : System.Convert.ToSingle( convertedValues[1] );
            return new RangeF( start, end );
        }
        catch ( System.Exception e )
        {
            GuiManager.ErrorMessage( e, "Error in ExcelCell::RangeF(). Trying to convert:\n\n   " + cellData + "\n\n...to a RangeF under row " + ColumnHeader + "." );
            return null;
        }
    }

    public override string ToString()
    {
        return String();
    }

    public static implicit operator bool( ExcelCell cell )
    {
        return cell.Bool();
    }

    /// <summary>
    /// True and False are self explanatory (if they are the string)
    /// "1" is true, whereas "0" is false
    /// Empty string is false;
    /// </summary>
    public bool Bool()
    {
        if ( cellData == string.Empty ) return false;
        // "x" or "X" counts as true. Apart from that, only "true", "t" or "1" in any case are
        // true. Everything else, including "0", is false.
        if ( cellData == "x" || cellData == "X" ) return true;

        var data = cellData.ToLower(); 
        return ( data == "true" || data == "t" || data == "1" );
    }
}
