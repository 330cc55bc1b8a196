/*
 * Minimal table of named columns whose rows are DataRow dictionaries keyed by column name.
 */
using System;
using System.Collections.Generic;

public class DataTable
{

	/**
     * Construct a new DataTable
     */
	public DataTable()
	{
		this.Columns = new List<string>();
		this.Rows = new List<DataRow>();
	}

	/**
     * Column definitions
     */
	public List<string> Columns { get; set; }

	/**
     * Rows data
     */
	public List<DataRow> Rows { get; set; }




	public DataRow this[int row]
	{
		get
		{
			return this.Rows[row];
		}
	}

	/// <summary>
	/// Throws when the value count differs from the column count; value i is stored under column i.
	/// </summary>
	public void AddRow(object[] values)
	{
		if (values.Length != this.Columns.Count)
		{
			throw new IndexOutOfRangeException(
				"The number of values in the row must match the number of column");
		}

		DataRow row = new DataRow();

		for (int index = 0; index < values.Length; index++)
		{
			row[this.Columns[index]] = values[index];
		}

		this.Rows.Add(row);
	}
}
