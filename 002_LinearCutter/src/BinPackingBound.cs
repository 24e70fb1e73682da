/*
 * Computes a lower bound on the number of bins needed for Host's free items, which GetResult
 * returns after OnExecute. FindUnfilledSize splits free items into a band above half the capacity
 * and a band above a third. FindLeftOvers pairs the middle band with the top band and halves what
 * is left. EvaluateFulls then adds the best excess, measured in capacities, of the items after the
 * middle band. The three must run in this order because each reads fields the previous one sets.
 */
using System;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class BinPackingBound : SearchBase2
{
  private int neededSizes;
  private double selectionSum;
  private double selectionSumMax;
  private double bestFillRatio;
  private int itemsInDrive;
  private int itemsInDriveMax;
  private int cuttersUsedMax;

  public BinPackingBound()
  {
  }
  private bool FindUnfilledSize()
  {
    // Each top-band item needs a bin of its own. For example, capacity 90 gives limits 45 and 30,
    // so a weight of 50 is top band, 40 is middle band and 30 is in neither.
    double upperLimit = Host.GetCapacity() * 0.5;
    double lowerLimit = Host.GetCapacity() / 3d;
    int c = Host.GetFirstFree();
    selectionSum = 0;
    selectionSumMax = 0;
    itemsInDriveMax = -1;
    cuttersUsedMax = -1;
    itemsInDrive = 0;
    // Each band keeps only its count and the last free index it saw; later scans use these as
    // start and stop points.
    while (c != -1)
    {
      if (Host.GetWeights()[c] > upperLimit)
      {
        selectionSum++;
        itemsInDriveMax = c;
      }
      else if (Host.GetWeights()[c] > lowerLimit)
      {
        selectionSumMax++;
        itemsInDrive += Host.GetWeights()[c];
        cuttersUsedMax = c;
      }
      c = Host.FindNextFree(c);
    }
    // Both bands must be non-empty, otherwise OnExecute leaves the result at zero.
    return itemsInDriveMax != -1 && cuttersUsedMax != -1;
  }
  private void FindLeftOvers()
  {
    int itemsSmall = itemsInDriveMax;
    int itemsLarge = Host.FindNextFree(itemsInDriveMax);
    // Walks the top band backwards from its last index and the middle band forwards. Each middle
    // item that fits beside the current top item is taken off the middle count, and the top
    // pointer then moves back.
    while (itemsSmall != -1 && itemsLarge != -1 && itemsLarge <= cuttersUsedMax)
    {
      if (Host.GetWeights()[itemsSmall] + Host.GetWeights()[itemsLarge] <= Host.GetCapacity())
      {
        selectionSumMax--;
        itemsSmall = Host.FindPreviousSlot(itemsSmall);
      }
      itemsLarge = Host.FindNextFree(itemsLarge);
    }
    // Unpaired middle items fit two per bin, so three left over add 1.5.
    selectionSumMax *= 0.5;
  }
  private void EvaluateFulls()
  {
    int itemsSmall, itemsLarge;
    int filledLength = 0;
    int loadedLength = 0;
    int filledCount = 0;
    itemsSmall = itemsInDriveMax;
    itemsLarge = Host.FindNextFree(cuttersUsedMax);
    bestFillRatio = 0;
    while (itemsSmall != -1 && itemsLarge != -1)
    {
      int itemsLoad = Host.GetWeights()[itemsLarge];
      if (Host.GetWeights()[itemsSmall] <= Host.GetCapacity() - itemsLoad)
      {
        filledLength += Host.GetWeights()[itemsSmall];
        filledCount++;
        itemsSmall = Host.FindPreviousSlot(itemsSmall);
      }
      loadedLength += itemsLoad;
      itemsLarge = Host.FindNextFree(itemsLarge);
      // Weight seen so far, in capacities, minus one for each top item matched with an item and
      // minus the halved middle count. Only the largest value over all prefixes is kept, and it
      // never drops below zero.
      double trialRatio = (filledLength + loadedLength) / Host.GetCapacity() - filledCount - selectionSumMax;
      if (trialRatio > bestFillRatio)
      {
        bestFillRatio = trialRatio;
      }
    }
  }
  protected override void OnExecute()
  {
    neededSizes = 0;
    if (Host.GetFreeCount() == 0)
    {
      return;
    }
    else if (FindUnfilledSize())
    {
      FindLeftOvers();
      EvaluateFulls();
      // Example: 2 top items, a middle count of 1.5 and a best ratio of 0.4 give Ceiling(3.9) = 4.
      neededSizes = (int)Math.Ceiling(selectionSum + selectionSumMax + bestFillRatio);
    }
  }
  public int GetResult()
  {
    return neededSizes;
  }
}
