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
    double upperLimit = Host.GetMaxProfileLength() * 0.5;
    double lowerLimit = Host.GetMaxProfileLength() / 3d;
    int c = Host.GetFirstPointer();
    selectionSum = 0;
    selectionSumMax = 0;
    itemsInDriveMax = -1;
    cuttersUsedMax = -1;
    itemsInDrive = 0;
    while (c != -1)
    {
      if (Host.GetProfiles()[c] > upperLimit)
      {
        selectionSum++;
        itemsInDriveMax = c;
      }
      else if (Host.GetProfiles()[c] > lowerLimit)
      {
        selectionSumMax++;
        itemsInDrive += Host.GetProfiles()[c];
        cuttersUsedMax = c;
      }
      c = Host.GetNextPointerTo(c);
    }
    return itemsInDriveMax != -1 && cuttersUsedMax != -1;
  }
  private void FindLeftOvers()
  {
    int itemsSmall = itemsInDriveMax;
    int itemsLarge = Host.GetNextPointerTo(itemsInDriveMax);
    while (itemsSmall != -1 && itemsLarge <= cuttersUsedMax)
    {
      if (Host.GetProfiles()[itemsSmall] + Host.GetProfiles()[itemsLarge] <= Host.GetMaxProfileLength())
      {
        selectionSumMax--;
        itemsSmall = Host.GetPreviousPointerTo(itemsSmall);
      }
      itemsLarge = Host.GetNextPointerTo(itemsLarge);
    }
    selectionSumMax *= 0.5;
  }
  private void EvaluateFulls()
  {
    int itemsSmall, itemsLarge;
    int filledLength = 0;
    int loadedLength = 0;
    int filledCount = 0;
    itemsSmall = itemsInDriveMax;
    itemsLarge = Host.GetNextPointerTo(cuttersUsedMax);
    bestFillRatio = 0;
    while (itemsSmall != -1 && itemsLarge != -1)
    {
      int itemsLoad = Host.GetProfiles()[itemsLarge];
      if (Host.GetProfiles()[itemsSmall] <= Host.GetMaxProfileLength() - itemsLoad)
      {
        filledLength += Host.GetProfiles()[itemsSmall];
        filledCount++;
        itemsSmall = Host.GetPreviousPointerTo(itemsSmall);
      }
      loadedLength += itemsLoad;
      itemsLarge = Host.GetNextPointerTo(itemsLarge);
      double trialRatio = (filledLength + loadedLength) / Host.GetMaxProfileLength() - filledCount - selectionSumMax;
      if (trialRatio > bestFillRatio)
      {
        bestFillRatio = trialRatio;
      }
    }
  }
  protected override void OnExecute()
  {
    neededSizes = 0;
    if (Host.GetNumberOfCuts() == 0)
    {
      return;
    }
    else if (FindUnfilledSize())
    {
      FindLeftOvers();
      EvaluateFulls();
      neededSizes = (int)Math.Ceiling(selectionSum + selectionSumMax + bestFillRatio);
    }
  }
  public int GetResult()
  {
    return neededSizes;
  }
}
