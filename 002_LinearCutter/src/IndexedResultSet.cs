/*
 * IndexedResultSet keeps a list of SampleSeries lines and reaches each line either by line index
 * or by one running index across all lines. Each SetEntry or SetEndpoint call adds one to that
 * line's count in lineCounts and to usedCount. Locate uses those counts to turn a running index
 * into a line and an offset.
 */
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class IndexedResultSet
{
	private int usedCount;
	private List<SampleSeries> lines = new List<SampleSeries>();
	private IndexCollection lineCounts = new IndexCollection();

	public IndexedResultSet()
	{
	}

	private void Locate(int listCounter, out int utilCounter, out int xMat1)
	{
		int e = 0;
		xMat1 = listCounter;
		utilCounter = 0;
		int nextIndex = 0;
		while (nextIndex < lineCounts.GetCount())
		{
			e = lineCounts[nextIndex];
			if (e <= xMat1)
			{
				xMat1 -= e;
				utilCounter++;
				nextIndex++;
				continue;
			}

			return;
		}

		utilCounter = -1;
		xMat1 = -1;
	}

	/// <summary>
	/// Samples and endpoints share one counter per line, so both kinds advance the running index.
	/// </summary>
	public bool SetEntry(int lineIndex, double noMatUtil, double matUtil, double xMat1, double xMat2, int matIndex)
	{
		if (lineIndex >= GetSize() || lineIndex < 0)
		{
			return false;
		}

		SampleSeries cf = lines[lineIndex];
		cf.AddSample(noMatUtil, matUtil, xMat1, xMat2, matIndex);
		lineCounts[lineIndex]++;
		usedCount++;
		return true;
	}

	public bool SetEndpoint(int lineIndex, double ex, double ey)
	{
		if (lineIndex >= GetSize() || lineIndex < 0)
		{
			return false;
		}

		SampleSeries cf = lines[lineIndex];
		cf.AddPoint(ex, ey);
		lineCounts[lineIndex]++;
		usedCount++;
		return true;
	}

	public int GetEntryLength(int lineIndex)
	{
		if (lineIndex >= GetSize() || lineIndex < 0)
		{
			return 0;
		}

		return lines[lineIndex].GetCount();
	}

	public bool TryGetEntry(int lineIndex, int pointIndex, out double noMatUtil, out double matUtil, out double xMat1, out double xMat2, out int matIndex)
	{
		noMatUtil = 0.0;
		matUtil = 0.0;
		xMat1 = 0.0;
		xMat2 = 0.0;
		matIndex = 0;
		if (lineIndex >= GetSize() || lineIndex < 0)
		{
			return false;
		}

		SampleSeries cf = lines[lineIndex];
		return cf.TryGetSample(pointIndex, out noMatUtil, out matUtil, out xMat1, out xMat2, out matIndex);
	}

	/// <summary>
	/// Looks only at the first sample whose matIndex is 0. When one is found, lastVertical is set
	/// and the result is whether that sample's noMatUtil equals its xMat1. With no such sample, the
	/// result is false.
	/// </summary>
	public bool TryGetCrossing(int lineIndex, out bool lastVertical)
	{
		lastVertical = false;
		if (lineIndex >= GetSize() || lineIndex < 0)
		{
			return false;
		}

		SampleSeries cf = lines[lineIndex];
		for (int i = 0; i < cf.GetCount(); i++)
		{
			if (cf.TryGetSample(i, out var nsNoMatUtil, out var cutUtil, out var nsXMat1, out var xUtilCounter, out var index2) && index2 == 0)
			{
				lastVertical = true;
				return MathTools.AlmostEquals(nsNoMatUtil, nsXMat1);
			}
		}

		return false;
	}

	public bool TryGetRange(int lineIndex, int pointIndex, out double ex, out double ey)
	{
		ex = 0.0;
		ey = 0.0;
		if (lineIndex >= GetSize() || lineIndex < 0)
		{
			return false;
		}

		SampleSeries cf = lines[lineIndex];
		return cf.TryGetPoint(pointIndex, out ex, out ey);
	}

	/// <summary>
	/// Indexes are checked against usedCount first, so Locate is only reached with an index below
	/// the total.
	/// </summary>
	public bool TryGetEntryByIndex(int absolutePointIndex, out int listCounter, out double noMatUtil, out double matUtil, out double xMat1, out double xMat2, out int matIndex)
	{
		listCounter = 0;
		noMatUtil = 0.0;
		matUtil = 0.0;
		xMat1 = 0.0;
		xMat2 = 0.0;
		matIndex = 0;
		if (absolutePointIndex >= usedCount || absolutePointIndex < 0)
		{
			return false;
		}

		int utilCounter = 0;
		Locate(absolutePointIndex, out listCounter, out utilCounter);
		SampleSeries cf = lines[listCounter];
		return cf.TryGetSample(utilCounter, out noMatUtil, out matUtil, out xMat1, out xMat2, out matIndex);
	}

	public bool TryGetEntryByPosition(int absolutePointIndex, out int listCounter, out double ex, out double ey)
	{
		listCounter = 0;
		ex = 0.0;
		ey = 0.0;
		if (absolutePointIndex >= usedCount || absolutePointIndex < 0)
		{
			return false;
		}

		int utilCounter = 0;
		Locate(absolutePointIndex, out listCounter, out utilCounter);
		SampleSeries cf = lines[listCounter];
		return cf.TryGetPoint(utilCounter, out ex, out ey);
	}

	public void Reset()
	{
		lines.Clear();
		lineCounts.Clear();
		usedCount = 0;
	}

	public int GetSize()
	{
		return lines.Count;
	}

	/// <summary>
	/// Shrinking removes lines from the end and subtracts their counts from usedCount. Growing
	/// appends empty series.
	/// </summary>
	public void Resize(int newLinesCounter)
	{
		int count = lines.Count;
		for (int i = count - 1; i >= newLinesCounter; i--)
		{
			usedCount -= lineCounts[i];
			lines.RemoveAt(i);
		}

		for (int i = count; i < newLinesCounter; i++)
		{
			lines.Add(new SampleSeries());
		}

		lineCounts.SetCount(newLinesCounter);
	}

	public int GetUsedCount()
	{
		return usedCount;
	}
}
