using System.Collections.Generic;

/// <summary>
/// Unlike a plain Dictionary, reading a missing column returns null instead of throwing, and
/// writing to a missing column adds it.
/// </summary>
public class DataRow : Dictionary<string, object>
{


	/**
     * Indexer
     */
	public new object this[string column]
	{
		get
		{
			// if column name exists
			if (this.ContainsKey(column))
			{
				return base[column];
			} // otherwise, return null
			else
			{
				return null;
			}
		}
		set
		{
			// if column exists
			if (this.ContainsKey(column))
			{

				base[column] = value;
			} // otherwise, add new column
			else
			{
				this.Add(column, value);
			}
		}
	}
}
