#define TRACE

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Drawing.Drawing2D;

#pragma warning disable 1591

/// <summary>
/// Like <c>DataGridTextBoxColumn</c>,
/// but only accepts digits and minus signs.
/// </summary>
public sealed class NumericEditingControl :
  DataGridViewTextBoxEditingControl {
  /// <summary>
  /// Initializes the <c>NumericEditingControl</c> class.
  /// </summary>
  public NumericEditingControl() { }
  /// <summary>
  /// Returns whether the specified character represents a value in a grid.
  /// </summary>
  private bool IsGridValue(char key) {
    return (Char.IsDigit(key) || (key == '-'));
    }
  /// <summary>
  /// Overridden to avoid entering invalid characters into a grid.
  /// </summary>
  protected override void OnKeyPress(KeyPressEventArgs e) {
    // Backspace is let through so deleting still works, and Handled suppresses any other rejected
    // character. Only the character is checked, not its position.
    if (!IsGridValue(e.KeyChar) && e.KeyChar != '\b')
      e.Handled = true;
    base.OnKeyPress(e);
    }
  }
/// <summary>
/// Maintains a collection of <c>PlotSettings</c> objects.
/// </summary>
[ComVisible(false)]
public class RecordCollection: XmlDataBase {
  /// <summary>
  /// Initializes the <c>RecordCollection</c> class.
  /// </summary>
  public RecordCollection() { }
  /// <summary>
  /// Reads the number of items and the modified flag.
  /// </summary>
  protected override void OnReadStarted() {
    // Clearing first means every item is created fresh by CreateItem instead of reusing existing
    // ones.
    items.Clear();
    // The count is read first so the items exist before OnReadCompleted reads into them.
    ResizeItems(ReadInt(StringResolver.Resolve(-605684529)));
    FModified = ReadBool(StringResolver.Resolve(-605712418));
    }
  /// <summary>
  /// Reads the items from the xml data.
  /// </summary>
  protected override void OnReadCompleted() {
    int I = 0;
    foreach (PlotSettings Row in items) {
      // Items are keyed by a prefix plus their zero-based position, matching OnWriteCompleted, so
      // item order is part of the stored format.
      Row.ReadXml(reader, StringResolver.Resolve(-605712436) + I.ToString());
      I++;
      }
    }
  /// <summary>
  /// Writes the number of items and the modified flag.
  /// </summary>
  protected override void OnWriteStarted() {
    WriteInt(StringResolver.Resolve(-605684529), items.Count);
    WriteBool(StringResolver.Resolve(-605712418), FModified);
    }
  /// <summary>
  /// Writes the items to the xml data.
  /// </summary>
  protected override void OnWriteCompleted() {
    int I = 0;
    foreach (PlotSettings Row in items) {
      Row.WriteXml(writer, StringResolver.Resolve(-605712436) + I.ToString());
      I++;
      }
    }
  /// <summary>
  /// Creates a new item.
  /// </summary>
  protected virtual PlotSettings CreateItem() {
    return new PlotSettings();
    }
  /// <summary>
  /// Clears the collection.
  /// </summary>
  public virtual void Clear() {
    items.Clear();
    // Clearing resets the modified flag, so an emptied collection does not count as changed.
    FModified = false;
    }
  /// <summary>
  /// Saves the items to a csv file.
  /// </summary>
  public void ExportToCsv(string aFilename, bool aHeader) {
    NumberFormatInfo NF = new CultureInfo(StringResolver.Resolve(-605684945)).NumberFormat;
    NF.CurrencyDecimalSeparator = StringResolver.Resolve(-605684589);
    StreamWriter Stm = new StreamWriter(aFilename);
    // The writer is closed even when a write throws.
    try {
      // The header flag picks both the first line and the row format; the label column is written
      // only with the header.
      if (aHeader)
        Stm.WriteLine(StringResolver.Resolve(-605712400));
      else
        Stm.WriteLine(StringResolver.Resolve(-605712484));
      String Done;
      foreach (PlotSettings Row in items) {
        if (Row.GetShowLabels())
          Done = StringResolver.Resolve(-605712449);
        else
          Done = StringResolver.Resolve(-605712475);
        if (aHeader)
          Stm.WriteLine(StringResolver.Resolve(-605712468), Row.GetName(), Row.GetWidth().ToString(NF), Row.GetHeight().ToString(NF), Row.GetPrecision(), Done);
        else
          Stm.WriteLine(StringResolver.Resolve(-605712576), Row.GetName(), Row.GetWidth().ToString(NF), Row.GetHeight().ToString(NF), Row.GetPrecision());
        }
      }
    finally {
      Stm.Close();
      }
    }
  /// <summary>
  /// Gets the element at the specified index. In C#, this property is the indexer for the <c>RecordCollection</c> class.
  /// </summary>
  [IndexerName("Item")]
  public PlotSettings this[int Index] {
    get {
      return items[Index];
      }
    }
  /// <summary>
  /// Gets the number of elements that can be contained without reallocating.
  /// </summary>
  public int GetCapacity() {
    return items.Capacity;
    }
  /// <summary>
  /// See <see cref="GetCapacity"/>.
  /// </summary>
  public void SetCapacity(int aValue) {
    // List rejects a capacity below the current count with ArgumentOutOfRangeException.
    items.Capacity = aValue;
    }
  /// <summary>
  /// Inserts an element into the collection at the specified index.
  /// </summary>
  public void InsertItem(int Index, PlotSettings Item) {
    items.Insert(Index, Item);
    }
  /// <summary>
  /// Removes the first occurrence of a specific object from the collection.
  /// </summary>
  public void RemoveItem(PlotSettings Item) {
    items.Remove(Item);
    }
  /// <summary>
  /// Removes the element at the specified index of the collection.
  /// </summary>
  public void RemoveItemAt(int Index) {
    items.RemoveAt(Index);
    }
  /// <summary>
  /// Indicates whether the collection contains the specified element.
  /// </summary>
  public bool ContainsItem(PlotSettings Item) {
    return items.Contains(Item);
    }
  /// <summary>
  /// Searches for the specified item and returns the zero-based index of the first occurrence within the entire <c>RecordCollection</c>.
  /// </summary>
  public int IndexOfItem(PlotSettings Item) {
    return items.IndexOf(Item);
    }
  /// <summary>
  /// Adds a new item to the collection.
  /// </summary>
  public int AddItem(PlotSettings Item) {
    items.Add(Item);
    return items.Count - 1;
    }
  /// <summary>
  /// Gets the number of items.
  /// </summary>
  public int GetCount() {
    return items.Count;
    }
  /// <summary>
  /// Creates or deletes items as needed so that
  /// <see cref="GetCount"/> will return <c>aCount</c>.
  /// </summary>
  public void ResizeItems(int aCount) {
    int A = items.Count - aCount;
    // Extra items are removed from the end and missing ones are appended through CreateItem. A
    // negative aCount makes RemoveRange throw.
    if (A > 0)
      items.RemoveRange(aCount, A);
    for (int I = items.Count; I < aCount; I++)
      items.Add(CreateItem());
    }
  /// <summary>
  /// Returns whether the collection was modified.
  /// </summary>
  public bool IsModified() {
    return FModified;
    }
  /// <summary>
  /// See <see cref="IsModified"/>.
  /// </summary>
  public void SetModified(bool aValue) {
    FModified = aValue;
    }
  private bool FModified;
  protected List<PlotSettings> items = new List<PlotSettings>();
  }
/// <summary>
/// Runs a fixed sequence of search stages on a shared state.
/// </summary>
[ComVisible(false)]
public sealed class ProcessingPipeline: SearchBase {
  /// <summary>
  /// Initializes the <c>ProcessingPipeline</c> class.
  /// </summary>
  public ProcessingPipeline() { }
  /// <summary>
  /// Runs a single stage and accepts its result if it improved the state.
  /// </summary>
  private void RunStage(SearchBase Stage) {
    // ClearAll runs before every stage.
    State.ClearAll();
    Stage.SetState(GetState());
    // The stage is given this pipeline's State object, so its result lands here directly. Only a
    // result that satisfies the state is saved.
    Stage.State = State;
    Stage.Run();
    if (State.IsSatisfied())
      State.SaveState();
    }
  /// <summary>
  /// Runs all stages in order.
  /// </summary>
  private void RunStages() {
    // Stages always run in this fixed order.
    RunStage(FStageOne);
    RunStage(FStageTwo);
    RunStage(FStageThree);
    RunStage(FStageFour);
    RunStage(FStageFive);
    }
  /// <summary>
  /// See <see cref="SearchBase"/>.
  /// </summary>
  protected override void Evaluate() {
    RunStages();
    // RestoreState runs once, after the last stage.
    State.RestoreState();
    }
  /// <summary>
  /// Returns the first stage.
  /// </summary>
  public SearchBase GetStageOne() {
    return FStageOne;
    }
  /// <summary>
  /// Returns the second stage.
  /// </summary>
  public SearchBase GetStageTwo() {
    return FStageTwo;
    }
  /// <summary>
  /// Returns the third stage.
  /// </summary>
  public SearchBase GetStageThree() {
    return FStageThree;
    }
  /// <summary>
  /// Returns the fourth stage.
  /// </summary>
  public SearchBase GetStageFour() {
    return FStageFour;
    }
  /// <summary>
  /// Returns the fifth stage.
  /// </summary>
  public SearchBase GetStageFive() {
    return FStageFive;
    }
  private SearchBase FStageOne = new ChainSolver();
  private SearchBase FStageTwo = new SweepRunner();
  private SearchBase FStageThree = new SweepRunner2();
  private SearchBase FStageFour = new PathResolver();
  private SearchBase FStageFive = new DepthLimitedSearch();
  }
/// <summary>
/// Checks characters entered by the user.
/// </summary>
public sealed class KeyFilter2 {
  /// <summary>
  /// Initializes the <c>KeyFilter2</c> class.
  /// </summary>
  public KeyFilter2() { }
  /// <summary>
  /// Determines whether the entered character is accepted.
  /// </summary>
  public static bool IsAcceptedKey(String S, char aChar) {
    // Backspace (8) is always accepted so the user can delete.
    if (aChar == 8)
      return true;
    // Characters are upper-cased with the invariant culture, so lower-case input is accepted and
    // the result does not depend on the user's culture.
    aChar = Char.ToUpper(aChar, CultureInfo.InvariantCulture);
    string AcceptedChars = StringResolver.Resolve(-605712709);
    return !(AcceptedChars.IndexOf(aChar) == -1);
    }
  }
/// <summary>
/// Maintains a list of <c>LayoutItem</c> objects.
/// </summary>
[ComVisible(false)]
public sealed class ItemList {
  /// <summary>
  /// Initializes a new instance of the <c>ItemList</c> class.
  /// </summary>
  public ItemList() { }
  /// <summary>
  /// Clears the list.
  /// </summary>
  public void ClearItems() {
    FList.Clear();
    }
  /// <summary>
  /// Adds an item.
  /// </summary>
  public int AddItem(LayoutItem Item) {
    FList.Add(Item);
    return FList.Count - 1;
    }
  /// <summary>
  /// Deletes an item.
  /// </summary>
  public void RemoveItemAt(int Index) {
    FList.RemoveAt(Index);
    }
  /// <summary>
  /// Returns a copy of the list with copies of all items.
  /// </summary>
  public ItemList Clone() {
    // Items are copied with Clone, so the new list shares no items with this one.
    ItemList Result = new ItemList();
    Result.CopyFrom(this);
    return Result;
    }
  /// <summary>
  /// Replaces the items by copies of the items of another list.
  /// </summary>
  public void CopyFrom(ItemList Source) {
    // Copying a list onto itself leaves it empty, because the list is cleared before the source is
    // read. The source must hold no null entries.
    ClearItems();
    foreach (LayoutItem Item in Source.FList) {
      AddItem(Item.Clone());
      }
    }
  /// <summary>
  /// Sorts the items by area.
  /// </summary>
  public void SortByArea(bool bAscending) {
    FList.Sort(new AreaComparer(bAscending));
    }
  /// <summary>
  /// Sorts the items by perimeter.
  /// </summary>
  public void SortByPerimeter(bool bAscending) {
    FList.Sort(new PerimeterComparer(bAscending));
    }
  /// <summary>
  /// Sorts the items by width.
  /// </summary>
  public void SortByWidth(bool bAscending) {
    FList.Sort(new WidthComparer(bAscending));
    }
  /// <summary>
  /// Sorts the items by height.
  /// </summary>
  public void SortByHeight(bool bAscending) {
    FList.Sort(new HeightComparer(bAscending));
    }
  /// <summary>
  /// Sorts the items by position, top first.
  /// </summary>
  public void SortByTop(bool bAscending) {
    FList.Sort(new TopComparer(bAscending));
    }
  /// <summary>
  /// Sorts the items with the specified comparer.
  /// </summary>
  public void SortWith(IComparer<LayoutItem> Comparer) {
    FList.Sort(Comparer);
    }
  /// <summary>
  /// Removes <c>null</c> references from the list.
  /// </summary>
  public void RemoveNulls() {
    // Runs backward so RemoveAt does not shift entries not yet visited.
    for (int I = FList.Count - 1; I >= 0; I--) {
      if (FList[I]  == null)
        FList.RemoveAt(I);
      }
    }
  /// <summary>
  /// Gets or sets an item at the specific index.
  /// In C#, this property is the indexer for the <c>ItemList</c> class.
  /// </summary>
  [IndexerName("Item")]
  public LayoutItem this[int Index] {
    get {
      return FList[Index];
      }
    set {
      FList[Index] = value;
      }
    }
  /// <summary>
  /// Gets the number of elements contained in the list.
  /// </summary>
  public int GetCount() {
    return FList.Count;
    }
  /// <summary>
  /// Sums the areas of all items.
  /// </summary>
  public double GetTotalArea() {
    double Area = 0.0;
    foreach (LayoutItem Pc in FList)
      Area += Pc.GetArea();
    return Area;
    }
  /// <summary>
  /// Compares items by perimeter.
  /// </summary>
  private sealed class PerimeterComparer: IComparer<LayoutItem> {
    /// <summary>
    /// Initializes a new instance of the <c>PerimeterComparer</c> class.
    /// </summary>
    public PerimeterComparer(bool bAscending) {
      if (!bAscending)
        bMult = -1;
      }
    /// <summary>
    /// See <see cref="System.Collections.IComparer.Compare"/>.
    /// </summary>
    public int Compare(LayoutItem x, LayoutItem y) {
      // A bMult of -1 reverses the order. Math.Sign throws for NaN, so perimeters must not be NaN.
      return Math.Sign(x.GetPerimeter() - y.GetPerimeter()) * bMult;
      }
    private sbyte bMult = 1;
    }
  /// <summary>
  /// Compares items first by height, then tries width and id.
  /// </summary>
  private sealed class HeightComparer: IComparer<LayoutItem> {
    /// <summary>
    /// Initializes a new instance of the <c>HeightComparer</c> class.
    /// </summary>
    public HeightComparer(bool bAscending) {
      if (!bAscending)
        bMult = -1;
      }
    /// <summary>
    /// See <see cref="System.Collections.IComparer.Compare"/>.
    /// </summary>
    public int Compare(LayoutItem x, LayoutItem y) {
      // Ties fall back to width, then id, so equal sizes sort in creation order (reversed when
      // descending). This gives a fixed order even though List.Sort is unstable.
      int Result = Math.Sign(x.GetHeight() - y.GetHeight()) * bMult;
      if (Result == 0) {
        Result = Math.Sign(x.GetWidth() - y.GetWidth()) * bMult;
        if (Result == 0)
          Result = Math.Sign(x.GetId() - y.GetId()) * bMult;
        }
      return Result;
      }
    private sbyte bMult = 1;
    }
  /// <summary>
  /// Compares items by area.
  /// </summary>
  private sealed class AreaComparer : IComparer<LayoutItem> {
    /// <summary>
    /// Initializes a new instance of the <c>AreaComparer</c> class.
    /// </summary>
    public AreaComparer(bool bAscending) {
      if (!bAscending)
        bMult = -1;
      }
    /// <summary>
    /// See <see cref="System.Collections.IComparer.Compare"/>.
    /// </summary>
    public int Compare(LayoutItem x, LayoutItem y) {
      // Areas differing by less than 0.5 compare as equal, and there is no tie-break, so such
      // items have no fixed order after sorting.
      return (int)Math.Round(x.GetArea() - y.GetArea()) * bMult;
      }
    private sbyte bMult = 1;
    }
  /// <summary>
  /// Compares items first by y, then tries x and id.
  /// </summary>
  private sealed class TopComparer: IComparer<LayoutItem> {
    /// <summary>
    /// Initializes a new instance of the <c>TopComparer</c> class.
    /// </summary>
    public TopComparer(bool bAscending) {
      if (!bAscending)
        bMult = -1;
      }
    /// <summary>
    /// See <see cref="System.Collections.IComparer.Compare"/>.
    /// </summary>
    public int Compare(LayoutItem x, LayoutItem y) {
      // Ties on y fall back to x, then id.
      int Result = Math.Sign(x.GetY() - y.GetY()) * bMult;
      if (Result == 0) {
        Result = Math.Sign(x.GetX() - y.GetX()) * bMult;
        if (Result == 0)
          Result = Math.Sign(x.GetId() - y.GetId()) * bMult;
        }
      return Result;
      }
    private sbyte bMult = 1;
    }
  /// <summary>
  /// Compares items first by width, then tries height and id.
  /// </summary>
  private sealed class WidthComparer: IComparer<LayoutItem> {
    /// <summary>
    /// Initializes a new instance of the <c>WidthComparer</c> class.
    /// </summary>
    public WidthComparer(bool bAscending) {
      if (!bAscending)
        bMult = -1;
      }
    /// <summary>
    /// See <see cref="System.Collections.IComparer.Compare"/>.
    /// </summary>
    public int Compare(LayoutItem x, LayoutItem y) {
      int Result = Math.Sign(x.GetWidth() - y.GetWidth()) * bMult;
      if (Result == 0) {
        Result = Math.Sign(x.GetHeight() - y.GetHeight()) * bMult;
        if (Result == 0)
          Result = Math.Sign(x.GetId() - y.GetId()) * bMult;
        }
      return Result;
      }
    private sbyte bMult = 1;
    }
  private List<LayoutItem> FList = new List<LayoutItem>();
  }
/// <summary>
/// Provides named values that are passed on to an observer registry.
/// </summary>
[ComVisible(false)]
public abstract class NamedPropertyBase : IRangeAccessor {
  /// <summary>
  /// Must be overridden.
  /// </summary>
  protected abstract string ComputeName();
  /// <summary>
  /// Initializes the <c>NamedPropertyBase</c> class.
  /// Protected constructor to prevent creation of base class.
  /// </summary>
  protected NamedPropertyBase() { }
  /// <summary>
  /// Can be overridden to react on written values.
  /// </summary>
  protected virtual void OnValueChanged(int Index, object Value) { }
  /// <summary>
  /// See <see cref="ComputeName"/>.
  /// </summary>
  public string GetName() {
    return ComputeName();
    }
  /// <summary>
  /// See <see cref="OnValueChanged"/>.
  /// </summary>
  public void WriteValue(int Index, object Value) {
    OnValueChanged(Index, Value);
    }
  /// <summary>
  /// Passes a value to the observer registry of the table.
  /// </summary>
  public bool TrySetValue(string Name, int MsgSubType, object Param) {
    if (GetTable() == null)
      return false;
    // Returns false when there is no table, or when the entry is missing or is not an
    // ObserverRegistry (the as cast yields null).
    ObserverRegistry Registry = GetTable()[StringResolver.Resolve(-605688734)] as ObserverRegistry;
    if (Registry == null)
      return false;
    Registry.Notify(Name, MsgSubType, Param);
    return true;
    }
  /// <summary>
  /// Returns the table of registered objects.
  /// </summary>
  public Hashtable GetTable() {
    return FTable;
    }
  /// <summary>
  /// See <see cref="GetTable"/>.
  /// </summary>
  public void SetTable(Hashtable aValue) {
    FTable = aValue;
    }
  private Hashtable FTable;
  }
/// <summary>
/// A record with quantity, weight and volume.
/// </summary>
[ComVisible(false)]
public sealed class MeasuredRecord: PlotSettings {
  /// <summary>
  /// Initializes the <c>MeasuredRecord</c> class.
  /// </summary>
  public MeasuredRecord() { }
  /// <summary>
  /// Reads the object from the xml data.
  /// </summary>
  protected override void OnReadStarted() {
    // Base fields are read first, and OnWriteStarted writes in the same order.
    base.OnReadStarted();
    FQuantity = ReadInt(StringResolver.Resolve(-605712535));
    FWeight = ReadDouble(StringResolver.Resolve(-605712613));
    FVolume = ReadDouble(StringResolver.Resolve(-605712637));
    }
  /// <summary>
  /// Writes the object to the xml data.
  /// </summary>
  protected override void OnWriteStarted() {
    base.OnWriteStarted();
    WriteInt(StringResolver.Resolve(-605712535), FQuantity);
    WriteDouble(StringResolver.Resolve(-605712613), FWeight);
    WriteDouble(StringResolver.Resolve(-605712637), FVolume);
    }
  /// <summary>
  /// Assigns the properties of an object to the properties of this object.
  /// </summary>
  public override void CopyFrom(PlotSettings Item) {
    base.CopyFrom(Item);
    // Own fields are copied only from another MeasuredRecord. When the source is any other
    // PlotSettings, they keep their current values.
    if (Item is MeasuredRecord) {
      MeasuredRecord SrcItem = (MeasuredRecord)Item;
      FQuantity = SrcItem.GetQuantity();
      FWeight = SrcItem.GetWeight();
      FVolume = SrcItem.GetVolume();
      }
    }
  /// <summary>
  /// Returns the quantity.
  /// </summary>
  public int GetQuantity() {
    return FQuantity;
    }
  /// <summary>
  /// See <see cref="GetQuantity"/>.
  /// </summary>
  public void SetQuantity(int aValue) {
    FQuantity = aValue;
    }
  /// <summary>
  /// Returns the weight.
  /// </summary>
  public double GetWeight() {
    return FWeight;
    }
  /// <summary>
  /// See <see cref="GetWeight"/>.
  /// </summary>
  public void SetWeight(double aValue) {
    FWeight = aValue;
    }
  /// <summary>
  /// Returns the volume.
  /// </summary>
  public double GetVolume() {
    return FVolume;
    }
  /// <summary>
  /// See <see cref="GetVolume"/>.
  /// </summary>
  public void SetVolume(double aValue) {
    FVolume = aValue;
    }
  private int FQuantity;
  private double FWeight;
  private double FVolume;
  }
/// <summary>
/// Selects items by filling the capacity in order of weight.
/// </summary>
public sealed class SelectionOptimizer: SearchSolverBase {
  /// <summary>
  /// Initializes the <c>SelectionOptimizer</c> class.
  /// </summary>
  public SelectionOptimizer() { }
  /// <summary>
  /// Builds the processing order of the items.
  /// </summary>
  private void PrepareOrder() {
    // The order is reset to identity on every call, but the sort runs only while FSorted is false.
    // Later calls therefore rely on the weights already being in sorted order.
    FOrder.SetCount(GetItemCount());
    for (int I = 0; I < FOrder.GetCount(); I++)
      FOrder[I] = I;
    if (!FSorted) {
      Weights.SortIndirectSwap(FOrder, false);
      FSorted = true;
      }
    }
  /// <summary>
  /// Adds items from <c>aStart</c> on until the capacity is reached
  /// and returns the sum of their weights.
  /// </summary>
  private int FillFrom(int aStart, bool aMark) {
    int Index, Weight;
    int Sum = 0;
    for (int I = aStart; I < FOrder.GetCount(); I++) {
      Index = FOrder[I];
      Weight = Weights[Index];
      // Stops at the first item that does not fit instead of skipping it. Example: capacity 10 and
      // weights 6, 5, 3 in order give 6, since 6 + 5 exceeds 10 and the 3 is never tried.
      if (Sum + Weight > GetCapacity())
        break;
      Sum += Weight;
      if (aMark)
        Selection[Index] = true;
      }
    return Sum;
    }
  /// <summary>
  /// See <see cref="SearchSolverBase"/>.
  /// </summary>
  protected override void RunInitialPass() {
    PrepareOrder();
    int Best = 0;
    int BestStart = 0;
    int Tries = 1;
    // With FUseOptimal, every start position is tried without marking, costing about n squared
    // steps. The best start is then filled again with marking.
    if (FUseOptimal)
      Tries = GetItemCount();
    for (int I = 0; I < Tries; I++) {
      BestValue = FillFrom(I, !FUseOptimal);
      // The strict comparison keeps the earliest start on ties. If every sum is 0, start 0 is
      // used.
      if (BestValue > Best) {
        BestStart = I;
        Best = BestValue;
        }
      }
    // Without FUseOptimal, the single pass has already marked the selection and set BestValue.
    if (FUseOptimal)
      BestValue = FillFrom(BestStart, true);
    }
  /// <summary>
  /// Returns the offset.
  /// </summary>
  public int GetOffset() {
    return FOffset;
    }
  /// <summary>
  /// See <see cref="GetOffset"/>.
  /// </summary>
  public void SetOffset(int aValue) {
    FOffset = aValue;
    }
  /// <summary>
  /// Returns whether the weights are already sorted.
  /// </summary>
  public bool IsSorted() {
    return FSorted;
    }
  /// <summary>
  /// See <see cref="IsSorted"/>.
  /// </summary>
  public void SetSorted(bool aValue) {
    FSorted = aValue;
    }
  /// <summary>
  /// Returns whether every start item is tried.
  /// </summary>
  public bool GetUseOptimal() {
    return FUseOptimal;
    }
  /// <summary>
  /// See <see cref="GetUseOptimal"/>.
  /// </summary>
  public void SetUseOptimal(bool aValue) {
    FUseOptimal = aValue;
    }
  private int FOffset;
  private bool FUseOptimal;
  private bool FSorted;
  private IndexCollection FOrder = new IndexCollection();
  }
/// <summary>
/// A rectangular item with position and size.
/// </summary>
[ComVisible(false)]
public class LayoutItem {
  /// <summary>
  /// Initializes the <c>LayoutItem</c> class.
  /// </summary>
  public LayoutItem(double aX, double aY, double aWidth, double aHeight) {
    FX = aX;
    FY = aY;
    width = aWidth;
    height = aHeight;
    // idCounter is static and shared by all items, so ids run 1, 2, 3 across every instance in
    // creation order. Clones get a fresh id too, since CopyFrom does not copy it.
    idCounter++;
    FId = idCounter;
    // Area and perimeter are cached. Any change to width or height must call UpdateMetrics, as
    // SetWidth and SetHeight do.
    UpdateMetrics();
    }
  /// <summary>
  /// Initializes the <c>LayoutItem</c> class without a size.
  /// </summary>
  public LayoutItem(double aX, double aY) : this(aX, aY, 0.0, 0.0) { }
  /// <summary>
  /// Initializes the <c>LayoutItem</c> class at the origin without a size.
  /// </summary>
  public LayoutItem() : this(0.0, 0.0, 0.0, 0.0) { }
  /// <summary>
  /// Returns height and width rounded to the specified number of digits, as integers.
  /// </summary>
  public void RoundTo(int Digits, ref int aHeight, ref int aWidth) {
    // Example: Digits 2 and height 1.234 give 123. Math.Round rounds halves to even, so 0.125
    // becomes 12, not 13.
    double Factor = Math.Pow(10.0, (double)Digits);
    aHeight = (int)Math.Round(GetHeight() * Factor);
    aWidth = (int)Math.Round(GetWidth() * Factor);
    }
  /// <summary>
  /// Assigns the properties of an item to the properties of this item.
  /// </summary>
  public virtual void CopyFrom(LayoutItem Source) {
    // Position, size and tag are copied; id, lock, selection, enabled state and bounds are not.
    // The fields are written directly, so this also works on a locked item.
    FX = Source.FX;
    FY = Source.FY;
    width = Source.width;
    height = Source.height;
    FTag = Source.GetTag();
    UpdateMetrics();
    }
  /// <summary>
  /// Creates a new item of the same kind.
  /// </summary>
  public virtual LayoutItem CreateInstance() {
    return new LayoutItem();
    }
  /// <summary>
  /// Returns a copy of the item.
  /// </summary>
  public LayoutItem Clone() {
    LayoutItem Result = CreateInstance();
    Result.CopyFrom(this);
    return Result;
    }
  /// <summary>
  /// Calculates the bounds with the specified scale factor.
  /// </summary>
  public virtual void Scale(double aFactor) {
    bounds.X = (int)Math.Round(GetX() * aFactor);
    bounds.Y = (int)Math.Round(GetY() * aFactor);
    bounds.Width = (int)Math.Round(GetWidth() * aFactor);
    bounds.Height = (int)Math.Round(GetHeight() * aFactor);
    // The item counts as overlapping until TestOverlap runs on the new bounds.
    overlapping = true;
    }
  /// <summary>
  /// Determines whether the bounds overlap the specified rectangle.
  /// </summary>
  public virtual void TestOverlap(int aLeft, int aTop, int aWidth, int aHeight) {
    int Right = bounds.X + bounds.Width;
    int Bottom = bounds.Y + bounds.Height;
    // The comparisons are strict, so rectangles that only share an edge do not overlap. Example:
    // bounds at X 0 with width 10 against aLeft 10 give Right 10 > 10, which is false.
    overlapping = bounds.X < aLeft + aWidth && Right > aLeft && bounds.Y < aTop + aHeight && Bottom > aTop;
    }
  /// <summary>
  /// Calculates area and perimeter.
  /// </summary>
  public virtual void UpdateMetrics() {
    FArea = width * height;
    FPerimeter = (width + height) * 2.0;
    }
  /// <summary>
  /// Determines whether the item contains the specified point.
  /// </summary>
  public virtual bool ContainsPoint(double aX, double aY) {
    // Unlike TestOverlap, edges count as inside, and unscaled coordinates are used.
    return aX >= GetX() && aX <= GetX() + width && aY >= GetY() && aY <= GetY() + height;
    }
  /// <summary>
  /// Returns the corners of the bounds as x and y pairs.
  /// </summary>
  public virtual int[] GetCornerCoordinates() {
    int[] Result;
    int Left = bounds.X;
    int Top = bounds.Y;
    int Right = Left + bounds.Width;
    int Bottom = Top + bounds.Height;
    Result = new int[8];
    // Corners run top-left, bottom-left, bottom-right, top-right, each as x then y.
    Result[0] = Left;
    Result[1] = Top;
    Result[2] = Left;
    Result[3] = Bottom;
    Result[4] = Right;
    Result[5] = Bottom;
    Result[6] = Right;
    Result[7] = Top;
    return Result;
    }
  /// <summary>
  /// Swaps width and height.
  /// </summary>
  public virtual void Rotate() {
    // Goes through the setters, so a locked item fails the assertion and the metrics stay current.
    // The area is unchanged.
    double H = GetHeight();
    SetHeight(GetWidth());
    SetWidth(H);
    }
  /// <summary>
  /// Returns whether the item is enabled.
  /// </summary>
  public bool IsEnabled() {
    return FEnabled;
    }
  /// <summary>
  /// See <see cref="IsEnabled"/>.
  /// </summary>
  public void SetEnabled(bool aValue) {
    FEnabled = aValue;
    }
  /// <summary>
  /// Returns whether position, id and size are locked.
  /// </summary>
  public bool IsLocked() {
    return FLocked;
    }
  /// <summary>
  /// See <see cref="IsLocked"/>.
  /// </summary>
  public void SetLocked(bool aValue) {
    FLocked = aValue;
    }
  /// <summary>
  /// Returns the x coordinate.
  /// </summary>
  public double GetX() {
    return FX;
    }
  /// <summary>
  /// See <see cref="GetX"/>.
  /// </summary>
  public void SetX(double aValue) {
    // TRACE is defined at the top of the file, so this check is compiled into every build. A
    // failed assert is reported, not thrown, and the value below is still written unless the
    // process is ended.
    Trace.Assert(!IsLocked(), StringResolver.Resolve(-605683862));
    FX = aValue;
    }
  /// <summary>
  /// Returns the y coordinate.
  /// </summary>
  public double GetY() {
    return FY;
    }
  /// <summary>
  /// See <see cref="GetY"/>.
  /// </summary>
  public void SetY(double aValue) {
    Trace.Assert(!IsLocked(), StringResolver.Resolve(-605683862));
    FY = aValue;
    }
  /// <summary>
  /// Returns the id.
  /// </summary>
  public int GetId() {
    return FId;
    }
  /// <summary>
  /// See <see cref="GetId"/>.
  /// </summary>
  public void SetId(int aValue) {
    Trace.Assert(!IsLocked(), StringResolver.Resolve(-605683862));
    FId = aValue;
    }
  /// <summary>
  /// Returns the height.
  /// </summary>
  public double GetHeight() {
    return height;
    }
  /// <summary>
  /// See <see cref="GetHeight"/>.
  /// </summary>
  public void SetHeight(double aValue) {
    Trace.Assert(!IsLocked(), StringResolver.Resolve(-605683862));
    height = aValue;
    UpdateMetrics();
    }
  /// <summary>
  /// Returns the width.
  /// </summary>
  public double GetWidth() {
    return width;
    }
  /// <summary>
  /// See <see cref="GetWidth"/>.
  /// </summary>
  public void SetWidth(double aValue) {
    Trace.Assert(!IsLocked(), StringResolver.Resolve(-605683862));
    width = aValue;
    UpdateMetrics();
    }
  /// <summary>
  /// Returns the right edge.
  /// </summary>
  public double GetRight() {
    return FX + width;
    }
  /// <summary>
  /// Calculates the bottom edge.
  /// </summary>
  protected virtual double ComputeBottom() {
    // Only the bottom edge is virtual; GetRight always uses FX + width.
    return FY + height;
    }
  /// <summary>
  /// See <see cref="ComputeBottom"/>.
  /// </summary>
  public double GetBottom() {
    return ComputeBottom();
    }
  /// <summary>
  /// Returns the area.
  /// </summary>
  public double GetArea() {
    return FArea;
    }
  /// <summary>
  /// Returns the perimeter.
  /// </summary>
  public double GetPerimeter() {
    return FPerimeter;
    }
  /// <summary>
  /// Returns the scaled bounds.
  /// </summary>
  public LayoutBox GetBounds() {
    return bounds;
    }
  /// <summary>
  /// Returns whether the item can be moved.
  /// </summary>
  public bool IsMovable() {
    return movable;
    }
  /// <summary>
  /// See <see cref="IsMovable"/>.
  /// </summary>
  public void SetMovable(bool aValue) {
    movable = aValue;
    }
  /// <summary>
  /// Returns whether the item overlaps and is not selected.
  /// </summary>
  public bool IsOverlapping() {
    // Selected items are never reported as overlapping.
    return overlapping && !IsSelected();
    }
  /// <summary>
  /// Returns whether the item is selected.
  /// </summary>
  public bool IsSelected() {
    return FSelected;
    }
  /// <summary>
  /// See <see cref="IsSelected"/>.
  /// </summary>
  public void SetSelected(bool aValue) {
    FSelected = aValue;
    }
  /// <summary>
  /// Returns user data.
  /// </summary>
  public object GetTag() {
    return FTag;
    }
  /// <summary>
  /// See <see cref="GetTag"/>.
  /// </summary>
  public void SetTag(object aValue) {
    FTag = aValue;
    }
  private bool FLocked;
  private double FX;
  private double FY;
  private int FId;
  private double FArea;
  private double FPerimeter;
  private bool FSelected;
  private object FTag;
  protected static int idCounter;
  /// <summary>
  /// Subclasses writing these fields directly must call UpdateMetrics.
  /// </summary>
  protected double width;
  protected double height;
  private bool FEnabled = true;
  protected LayoutBox bounds = new LayoutBox(0, 0, 0, 0);
  protected bool movable = true;
  protected bool overlapping = true;
  }
/// <summary>
/// Draws a preview of an item into a panel.
/// </summary>
public sealed class ItemPreviewRenderer {
  /// <summary>
  /// Initializes the <c>ItemPreviewRenderer</c> class.
  /// </summary>
  public ItemPreviewRenderer() { }
  /// <summary>
  /// Uses the specified panel as drawing surface.
  /// </summary>
  public void AttachToPanel(Panel aPanel) {
    if (aPanel != null) {
      // The size is captured only here, so call again after the panel is resized. A null panel
      // leaves the previous target unchanged. Reading Handle creates the window handle if it does
      // not exist yet.
      FWindow = aPanel.Handle;
      FWidth = aPanel.Width;
      FHeight = aPanel.Height;
      }
    }
  /// <summary>
  /// Draws the text shown when there is no item.
  /// </summary>
  private void DrawEmpty(IntPtr DC, ref NativeGdi.Rect R) {
    // FFont is owned by the renderer and reused, so only the previous font is selected back and
    // nothing is deleted.
    IntPtr SaveFont = NativeGdi.SelectObject(DC, FFont.GetHandle());
    TextMeasure.DrawText(DC, StringResolver.Resolve(-605684890), 4, ref R, TextFormat);
    NativeGdi.SelectObject(DC, SaveFont);
    }
  /// <summary>
  /// Draws a centered rectangle with the proportions of the item.
  /// </summary>
  private void DrawItem(IntPtr DC, ref NativeGdi.Rect R, double aWidth, double aHeight) {
    // The larger ratio of item size to panel size, times 1.5, makes the item's relatively longer
    // side fill two thirds of the panel. Example: panel 300 x 200 and item 600 x 100 give Scale =
    // max(0.5, 2) x 1.5 = 3. The box is then 200 x 33, placed at left 50 and top 83.
    double Scale = Math.Max(aHeight / FHeight, aWidth / FWidth) * 1.5;
    IntPtr Pen, SavePen, Brush, SaveBrush;
    NativeGdi.Rect Box = new NativeGdi.Rect(0, 0, (int)Math.Round(aWidth / Scale), (int)Math.Round(aHeight / Scale));
    Box.Left = (R.Width() - Box.Width()) / 2;
    Box.Top = (R.Height() - Box.Height()) / 2;
    Box.Right = Box.Right + Box.Left;
    Box.Bottom = Box.Bottom + Box.Top;
    // Boxes narrower or lower than 4 pixels grow by 2 on each side so thin items stay visible.
    if (Box.Width() < 4) {
      Box.Left = Box.Left - 2;
      Box.Right = Box.Right + 2;
      }
    if (Box.Height() < 4) {
      Box.Top = Box.Top - 2;
      Box.Bottom = Box.Bottom + 2;
      }
    Pen = NativeGdi.CreatePen(0, 1, NativeGdi.ToColorRef(Color.Navy));
    SavePen = NativeGdi.SelectObject(DC, Pen);
    Brush = NativeGdi.CreateSolidBrush(NativeGdi.ToColorRef(Color.LightSkyBlue));
    SaveBrush = NativeGdi.SelectObject(DC, Brush);
    NativeGdi.Rectangle(DC, Box.Left, Box.Top, Box.Right, Box.Bottom);
    // Once the original is selected back, SelectObject returns the object created above. A GDI
    // object is deleted only after it is no longer selected into the DC.
    NativeGdi.DeleteObject(NativeGdi.SelectObject(DC, SaveBrush));
    NativeGdi.DeleteObject(NativeGdi.SelectObject(DC, SavePen));
    }
  /// <summary>
  /// Draws the preview of an item, or a text if <c>aItem</c> is <c>null</c>.
  /// </summary>
  public void RenderItem(PlotSettings aItem) {
    // Does nothing while busy or before a panel is attached.
    if (IsBusy() || FWindow == IntPtr.Zero)
      return;
    IntPtr MemDC, WndDC, Bitmap, Brush;
    int BackColor;
    IntPtr SaveBitmap, Pen, SavePen;
    NativeGdi.Rect R = new NativeGdi.Rect(0, 0, FWidth, FHeight);
    BackColor = NativeGdi.ToColorRef(Color.White);
    WndDC = NativeGdi.GetDC(FWindow);
    // The font is created once, on the first render. Changing the font name afterwards does not
    // affect an existing FFont.
    if (FFont == null)
      FFont = new FontHandle(WndDC, GetFontName(), 10f, 0, true, false, false, false);
    // Drawing goes into an off-screen bitmap that is copied to the window in one BitBlt, so the
    // panel never shows partial drawing.
    MemDC = NativeGdi.CreateCompatibleDC(WndDC);
    Bitmap = NativeGdi.CreateCompatibleBitmap(WndDC, R.Width(), R.Height());
    SaveBitmap = NativeGdi.SelectObject(MemDC, Bitmap);
    try {
      Brush = NativeGdi.CreateSolidBrush(BackColor);
      NativeGdi.FillRect(MemDC, ref R, Brush);
      // FillRect takes the brush directly, so the brush can be deleted without being selected.
      NativeGdi.DeleteObject(Brush);
      Pen = NativeGdi.CreatePen(0, 1, NativeGdi.ToColorRef(Color.DarkGray));
      SavePen = NativeGdi.SelectObject(MemDC, Pen);
      NativeGdi.Rectangle(MemDC, R.Left, R.Top, R.Right, R.Bottom);
      NativeGdi.DeleteObject(NativeGdi.SelectObject(MemDC, SavePen));
      if (aItem == null)
        DrawEmpty(MemDC, ref R);
      else
        DrawItem(MemDC, ref R, aItem.GetWidth(), aItem.GetHeight());
      NativeGdi.BitBlt(WndDC, 0, 0, FWidth, FHeight, MemDC, 0, 0, SrcCopy);
      }
    finally {
      // Selects the original bitmap back before deleting ours, then frees the memory DC and
      // releases the window DC. This also runs when drawing throws.
      NativeGdi.SelectObject(MemDC, SaveBitmap);
      NativeGdi.DeleteObject(Bitmap);
      NativeGdi.DeleteDC(MemDC);
      NativeGdi.ReleaseDC(FWindow, WndDC);
      }
    }
  /// <summary>
  /// Returns whether drawing is suspended.
  /// </summary>
  public bool IsBusy() {
    return FBusy;
    }
  /// <summary>
  /// See <see cref="IsBusy"/>.
  /// </summary>
  public void SetBusy(bool aValue) {
    FBusy = aValue;
    }
  /// <summary>
  /// Returns the name of the font.
  /// </summary>
  public string GetFontName() {
    return FFontName;
    }
  /// <summary>
  /// See <see cref="GetFontName"/>.
  /// </summary>
  public void SetFontName(string aValue) {
    FFontName = aValue;
    }
  private const uint TextFormat = 293;
  /// <summary>
  /// This is the SRCCOPY raster operation: the bitmap replaces the window contents.
  /// </summary>
  private const uint SrcCopy = 0x00CC0020;
  private FontHandle FFont;
  private int FWidth;
  private int FHeight;
  private bool FBusy;
  private IntPtr FWindow = IntPtr.Zero;
  private string FFontName = StringResolver.Resolve(-605684877);
  }
/// <summary>
/// The main list of records.
/// </summary>
[ComVisible(false)]
public sealed class PrimaryRecordList: RecordCollection {
  /// <summary>
  /// Initializes the <c>PrimaryRecordList</c> class.
  /// </summary>
  public PrimaryRecordList() { }
  /// <summary>
  /// Creates a new item.
  /// </summary>
  protected override PlotSettings CreateItem() {
    // Reading through ResizeItems therefore fills this list with SavedStateHolder entries.
    return new SavedStateHolder();
    }
  }
/// <summary>
/// Grid label renderer with a light cyan fill and a navy border.
/// </summary>
[ComVisible(false)]
public sealed class HighlightStyle: GridLabelRenderer {
  /// <summary>
  /// Initializes an instance of the <c>HighlightStyle</c> class.
  /// </summary>
  public HighlightStyle() {
    SetFillColor(System.Drawing.Color.LightCyan);
    SetBorderColor(System.Drawing.Color.Navy);
    }
  /// <summary>
  /// Returns the name of the style.
  /// </summary>
  protected override string ComputeName() {
    return StringResolver.Resolve(-605699863);
    }
  /// <summary>
  /// Draws without grouping.
  /// </summary>
  public override void Draw(IntPtr ExtDC) {
    // The group count is reset to 0 on every draw, overriding any value set earlier.
    SetGroupCount(0);
    base.Draw(ExtDC);
    }
  }
/// <summary>
/// Solves the selection problem with a branch and bound search
/// around the break item.
/// </summary>
[ComVisible(false)]
public sealed class BranchBoundSolver: ConstrainedSearchBase {
  /// <summary>
  /// Initializes the class.
  /// </summary>
  public BranchBoundSolver() { }
  /// <summary>
  /// Sorts the core and determines the break item.
  /// </summary>
  private void PrepareCore() {
    // Keys get the weights and the sorter's weights get the values. The sorter's result is taken
    // as the weight already selected before the core.
    FSorter.SetKeys(GetWeights());
    FSorter.SetWeights(GetValues());
    FSorter.SetLimit(GetCapacity());
    FSorter.Sort();
    FRangeStart = FSorter.GetRangeStart();
    FRangeEnd = FSorter.GetRangeEnd();
    FBreak = FRangeStart;
    selectedWeight = FSorter.GetResult();
    FResidual = GetCapacity() - selectedWeight;
    FLow = FRangeStart;
    FHigh = FRangeEnd;
    int Weight;
    // Moves the break forward past every item that still fits the residual capacity. Example:
    // capacity 10 and a sorter result of 6 leave a residual of 4. With following weights 3 then 2,
    // the 3 fits (residual 1) and the 2 does not, so FBreak stops at the 2. FBreak equals the item
    // count when everything fits.
    for (int I = FBreak; I < GetItemCount(); I++) {
      Weight = GetWeights()[FSorter.GetOrder()[I]];
      if (Weight > FResidual)
        break;
      FResidual -= Weight;
      FBreak++;
      }
    }
  /// <summary>
  /// Tries to improve the result by adding a single item.
  /// </summary>
  private void TryAddOne() {
    int NewValue, Index;
    for (int I = FBreak; I < GetItemCount(); I++) {
      Index = FSorter.GetOrder()[I];
      if (selectedWeight + GetWeights()[Index] <= GetCapacity()) {
        NewValue = resultBound + GetValues()[Index];
        // Only the single best addition is kept; FChanges is replaced rather than extended.
        if (NewValue > FBest) {
          FBest = NewValue;
          FChanges.SetCount(0);
          FChanges.Add(Index);
          }
        }
      }
    }
  /// <summary>
  /// Tries to improve the result by adding the break item and removing another one.
  /// </summary>
  private void TrySwapOne() {
    int I, Index;
    // Needs FBreak below the item count, which RunSearch guarantees.
    int BreakItem = FSorter.GetOrder()[FBreak];
    int NewValue;
    int Value = resultBound + GetValues()[BreakItem];
    int Weight = selectedWeight + GetWeights()[BreakItem];
    for (I = 0; I < FBreak; I++) {
      Index = FSorter.GetOrder()[I];
      if (Weight - GetWeights()[Index] <= GetCapacity()) {
        NewValue = Value - GetValues()[Index];
        if (NewValue > FBest) {
          FBest = NewValue;
          FChanges.SetCount(0);
          FChanges.Add(BreakItem);
          FChanges.Add(Index);
          }
        }
      }
    }
  /// <summary>
  /// Finds a first improved solution.
  /// </summary>
  private void ImproveGreedy() {
    TryAddOne();
    TrySwapOne();
    }
  /// <summary>
  /// Sorts a range and widens the core.
  /// </summary>
  private void SortRange(int aStart, int aStop) {
    // Ranges wholly below the break are sorted with a limit of 0, all others with the capacity.
    // FLow and FHigh only ever widen.
    if (aStop < FBreak)
      FSorter.Sort(aStart, aStop, 0);
    else
      FSorter.Sort(aStart, aStop, GetCapacity());
    if (FLow > FSorter.GetRangeStart())
      FLow = FSorter.GetRangeStart();
    if (FHigh < FSorter.GetRangeEnd())
      FHigh = FSorter.GetRangeEnd();
    }
  /// <summary>
  /// Fixes the items of a range that cannot improve the result
  /// and moves the remaining ones next to the core.
  /// </summary>
  private void PartitionRange(ref int aStart, ref int aStop) {
    int Target, Index;
    // Each candidate in the range is tested against the break item. Items passing the test are
    // fixed and stay outside the core; the rest are moved next to it.
    int BreakValue = values[FSorter.GetOrder()[FBreak]];
    int BreakWeight = weights[FSorter.GetOrder()[FBreak]];
    if (aStop < FBreak) {
      Target = FLow - 1;
      while (aStart <= aStop && Target >= 0) {
        Index = FSorter.GetOrder()[aStop];
        // A passing item is fixed as selected and kept at the outer end of the range. Otherwise
        // the item is swapped into the slot just below the core, and that slot moves down.
        if (MathTools.Determinant(FBest + 1 - FInitial + values[Index], FResidual + weights[Index], BreakValue, BreakWeight) > 0L) {
          FSorter.GetOrder().Swap(aStart, aStop);
          selection[Index] = true;
          aStart = aStart + 1;
          }
        else {
          FSorter.GetOrder().Swap(aStop, Target);
          aStop = aStop - 1;
          Target--;
          }
        }
      // If no item went next to the core, one is forced there anyway, so each expansion grows the
      // core by at least one slot.
      if (Target == FLow - 1) {
        FSorter.GetOrder().Swap(aStop, Target);
        Target--;
        }
      // The returned range is the block just placed below FLow, ready for SortRange.
      aStart = Target + 1;
      aStop = FLow - 1;
      return;
      }
    Target = FHigh + 1;
    while (aStart <= aStop && Target < GetItemCount()) {
      Index = FSorter.GetOrder()[aStart];
      // This is the mirror case above the core: passing items are fixed as unselected.
      if (MathTools.Determinant(FBest + 1 - FInitial - values[Index], FResidual - weights[Index], BreakValue, BreakWeight) > 0L) {
        FSorter.GetOrder().Swap(aStart, aStop);
        selection[Index] = false;
        aStop = aStop - 1;
        }
      else {
        FSorter.GetOrder().Swap(aStart, Target);
        aStart = aStart + 1;
        Target++;
        }
      }
    if (Target == FHigh + 1) {
      FSorter.GetOrder().Swap(aStart, Target);
      Target++;
      }
    aStart = FHigh + 1;
    aStop = Target - 1;
    }
  /// <summary>
  /// Takes the next unsorted range above or below the core into the core.
  /// </summary>
  private bool ExpandCore(bool aUpper) {
    int Index;
    int Start = 0;
    int Stop = 0;
    if (aUpper) {
      // Upper expansion takes the last done range and lower expansion the last pending range. With
      // none left it returns false and the core stays as it is.
      Index = FSorter.DoneCount() - 1;
      if (Index < 0)
        return false;
      FSorter.GetDone(Index, ref Start, ref Stop);
      FSorter.RemoveDone(Index);
      }
    else {
      Index = FSorter.PendingCount() - 1;
      if (Index < 0)
        return false;
      FSorter.GetPending(Index, ref Start, ref Stop);
      FSorter.RemovePending(Index);
      }
    PartitionRange(ref Start, ref Stop);
    SortRange(Start, Stop);
    return true;
    }
  /// <summary>
  /// Selects all items before the break item.
  /// </summary>
  private void SelectBreakItems() {
    // The starting solution selects every item ahead of the break.
    int Index;
    for (int I = 0; I < FBreak; I++) {
      Index = FSorter.GetOrder()[I];
      selection[Index] = true;
      }
    }
  /// <summary>
  /// Returns the value of the item at the sorted position.
  /// </summary>
  private int ValueAt(int aIndex) {
    // Positions outside the order return sentinel pairs. Before the first item this is value 1 and
    // weight 0; after the last it is value 0 and weight 1. This lets the bound tests in Search run
    // at both ends without index checks.
    if (aIndex < 0)
      return 1;
    if (aIndex >= GetItemCount())
      return 0;
    aIndex = FSorter.GetOrder()[aIndex];
    return GetValues()[aIndex];
    }
  /// <summary>
  /// Returns the weight of the item at the sorted position.
  /// </summary>
  private int WeightAt(int aIndex) {
    // Sentinels mirror ValueAt.
    if (aIndex < 0)
      return 0;
    if (aIndex >= GetItemCount())
      return 1;
    aIndex = FSorter.GetOrder()[aIndex];
    return GetWeights()[aIndex];
    }
  /// <summary>
  /// Searches for better solutions by adding items above
  /// or removing items below the break item.
  /// </summary>
  private bool Search(int aValue, int aWeight, int aLow, int aHigh) {
    bool Improved = false;
    // The search is capped at 10000 nodes, so the result is the best found within that budget.
    // Nodes valued below FFloor are cut off.
    if (FNodes > 10000 || aValue < FFloor)
      return false;
    FNodes++;
    // Within capacity, a new best is recorded and items above the break are tried as additions.
    // Over capacity, the loop further down tries removing items below it.
    if (aWeight <= GetCapacity()) {
      if (aValue > FBest) {
        // FChanges restarts at each new best. Callers up the recursion then append the item they
        // added or removed, so the list ends up holding exactly the items to toggle.
        FChanges.SetCount(0);
        Improved = true;
        FBest = aValue;
        }
      while (true) {
        // Past the sorted core, the next range is pulled in first. The loop stops only when no
        // range is left and aHigh is beyond the last item, where ValueAt and WeightAt return
        // sentinels.
        if (aHigh > FHigh && !ExpandCore(true) && aHigh > GetItemCount())
          return Improved;
        // Prunes the branch when the bound test against the next item is negative. The remaining
        // items in sorted order are then not tried for this node.
        if (MathTools.Determinant(aValue - FBest - 1, aWeight - GetCapacity(), ValueAt(aHigh), WeightAt(aHigh)) < 0L)
          return Improved;
        if (Search(aValue + ValueAt(aHigh), aWeight + WeightAt(aHigh), aLow, aHigh + 1)) {
          Improved = true;
          FChanges.Add(FSorter.GetOrder()[aHigh]);
          }
        aHigh++;
        }
      }
    while (true) {
      if (aLow < FLow && !ExpandCore(false) && aLow < 0)
        return Improved;
      if (MathTools.Determinant(aValue - FBest - 1, aWeight - GetCapacity(), ValueAt(aLow), WeightAt(aLow)) < 0L)
        return Improved;
      if (Search(aValue - ValueAt(aLow), aWeight - WeightAt(aLow), aLow - 1, aHigh)) {
        Improved = true;
        FChanges.Add(FSorter.GetOrder()[aLow]);
        }
      aLow--;
      }
    }
  /// <summary>
  /// Sums values and weights of the selected items.
  /// </summary>
  private void RecomputeTotals() {
    // resultBound holds the value total of the current selection, which the improvement steps and
    // Search build on.
    resultBound = 0;
    selectedWeight = 0;
    for (int I = 0; I < selection.Count; I++) {
      if (selection[I]) {
        resultBound += values[I];
        selectedWeight += weights[I];
        }
      }
    }
  /// <summary>
  /// Toggles the selection of the changed items.
  /// </summary>
  private void ApplyChanges() {
    int Index;
    for (int I = 0; I < FChanges.GetCount(); I++) {
      // Each recorded index flips. Added items were unselected and removed ones were selected, so
      // toggling turns the starting selection into the best one found.
      Index = FChanges[I];
      selection[Index] = !selection[Index];
      }
    }
  /// <summary>
  /// See <see cref="ConstrainedSearchBase"/>.
  /// </summary>
  protected override void RunSearch() {
    PrepareCore();
    SelectBreakItems();
    // When every item fits, FBreak equals itemCount and the search is skipped. This also keeps
    // TrySwapOne and IndexOfMax from running on an empty item set.
    if (FBreak < itemCount) {
      FChanges.EnsureCapacity(itemCount);
      FChanges.SetCount(0);
      RecomputeTotals();
      FBest = resultBound;
      FInitial = resultBound;
      ImproveGreedy();
      FNodes = 0;
      // No search node may be worth less than the largest single item value.
      FFloor = values[values.IndexOfMax()];
      // Search starts with the break item on both sides: aLow points just below it for removals,
      // and aHigh points at it for additions.
      Search(resultBound, selectedWeight, FBreak - 1, FBreak);
      ApplyChanges();
      }
    // Runs in both branches so the totals match the final selection.
    RecomputeTotals();
    }
  private int FRangeStart;
  private int FRangeEnd;
  private int FBreak;
  private int FLow;
  private int FHigh;
  private int FResidual;
  private int FInitial;
  private int FBest;
  private int FNodes;
  private int FFloor;
  private SegmentSorter FSorter = new SegmentSorter();
  private IndexCollection FChanges = new IndexCollection();
  }
