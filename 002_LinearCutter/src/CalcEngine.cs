/*
 * Runs a cutting optimisation over the data held in a ChartDocument and answers queries about the
 * result. ScheduleSolver checks the input, builds a solver through Builder.Create, runs it, and on
 * success shifts the placed and leftover items back into its own lists. It then builds
 * sign-encoded index maps and per-container index lists that its getters read. SortedPlan adds a
 * key/count/used table to SlotTable to pick capacities and filter free slots. TreeFingerprinter
 * turns each chain of cut trees into a text fingerprint, sorts items by weight and fingerprint,
 * and groups equal runs into blocks. SweepRunner2 assigns slots to targets greedily, and
 * ProcessorBase holds node-marking helpers and search settings.
 */
using System.Collections.Generic;
using System.Text;

//==================================================

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class NativeMemory
{
 /// <summary>
 /// Direct P/Invoke to the Win32 LocalAlloc; flags and byte count are passed through unchanged, and
 /// the returned handle must later be given to LocalFree.
 /// </summary>
 [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "LocalAlloc", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
 public static extern System.IntPtr LocalAlloc(int flags, int bytes);

 /// <summary>
 /// Releases a handle obtained from LocalAlloc; the Win32 call returns IntPtr.Zero when it
 /// succeeds.
 /// </summary>
 [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "LocalFree", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
 public static extern System.IntPtr LocalFree(System.IntPtr handle);
}

//==================================================

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class ScheduleSolver
{
 /// <summary>
 /// Every public entry point reads its input through GetConfig(), so SetConfig must supply this
 /// before Execute, Reset or any TryAdd call.
 /// </summary>
 private ChartDocument document;
 /// <summary>
 /// Cleared at the start of each Execute and set again only when the solve succeeds, so after a
 /// failed run GetCurrentResult returns null.
 /// </summary>
 private ColumnBase evaluator;
 /// <summary>
 /// When set, Execute wraps this in an Options object and hands it to the solver before solving;
 /// when null, no state object is passed.
 /// </summary>
 public CommonLib.OnCalcState CalcStateCallback;
 private bool finalPass;

 private GeometryCollection stats = new GeometryCollection();
 private IndexedResultSet scratch = new IndexedResultSet();
 /// <summary>
 /// Placed and unplaced items written from the document by WriteAllSeries and given to the solver
 /// as its solution set; its positions are what the sign-encoded indexes refer to.
 /// </summary>
 private ItemList entries = new ItemList();
 /// <summary>
 /// Leftover items, handed to Builder.Create, cleared before solving and shifted back afterwards;
 /// read by TryGetSecond and TryGetSecondDetail.
 /// </summary>
 private ItemList reverseEntries = new ItemList();
 /// <summary>
 /// Containers filled by AddSeriesLabels; their count sets how many forward and backward group
 /// lists BuildGroupIndex creates.
 /// </summary>
 private SortableItemList dimensions = new SortableItemList(0.0, 0.0);
 private List<GridOffset> groups = new List<GridOffset>();
 /// <summary>
 /// Wall-clock seconds from the start of Execute to just after DrawGridLines; left at zero when the
 /// run fails or returns early.
 /// </summary>
 private double elapsedSeconds;
 /// <summary>
 /// Number of final items reported by the solver; NormalizeOrder sizes its work array with it.
 /// </summary>
 private int nodeCount;
 /// <summary>
 /// One index list per container: positions in entries (forward) or reverseEntries (backward) of
 /// items whose IsLocked2 is true, in ascending position order.
 /// </summary>
 private List<IndexCollection> forwardGroups = new List<IndexCollection>();
 private List<IndexCollection> backwardGroups = new List<IndexCollection>();
 /// <summary>
 /// Limits on the number of distinct keys in pairKeys and countKeys; a TryAdd call whose key would
 /// push the count above the limit is refused.
 /// </summary>
 private int maxPairs = 1000;
 private int maxCount = 100;
 /// <summary>
 /// Filled by BuildMaps: forwardMap is indexed by item tag, backwardMap by entry position, both
 /// using the -1 - n encoding for unplaced items.
 /// </summary>
 private IndexCollection forwardMap = new IndexCollection();
 private IndexCollection backwardMap = new IndexCollection();
 /// <summary>
 /// Distinct size keys from RegisterKey; pairKeys is shared by TryAddPair and TryAddSingle,
 /// countKeys is used by TryAddCount, and only Reset clears them.
 /// </summary>
 private Dictionary<long, long> pairKeys = new Dictionary<long, long>();
 private Dictionary<long, long> countKeys = new Dictionary<long, long>();
 /// <summary>
 /// Unit scale read from the solver after a successful solve; stays at 1.0 until then.
 /// </summary>
 private double ratio = 1.0;

 //==================================================

 private void BuildMaps()
 {
  // Both maps are sized to the entry count, so every tag must fall in 0..count-1. Placed arcs
  // store a plain index, unplaced ones store -1 - index, so the sign tells placement and position
  // 0 stays distinct: unplaced position 0 becomes -1 and position 3 becomes -4. Applying -1 -
  // value again recovers the position, as TryGetEntry does.
  forwardMap.SetCount(entries.GetCount());
  backwardMap.SetCount(entries.GetCount());
  {
   int tag, index;
   LabeledArc arc;
   for (index = 0; index < entries.GetCount(); index++)
   {
    arc = (LabeledArc)(GetEntries()[index]);
    tag = (int)arc.GetTag();
    if (arc.IsLocked2())
    {
     forwardMap.Indices[tag] = index;
     backwardMap[index] = tag;
    }
    else
    {
     forwardMap.Indices[tag] = -1 - index;
     backwardMap[index] = -1 - tag;
    }
   }
  }
 }

 //==================================================

 //Scales the value to an integer that holds its six leading significant decimal digits,
 //e.g. 4.4 ==> 440000, 12.0 ==> 120000, 450.9 ==> 450900.
 //A zero value has no logarithm, so callers reject it before getting here.

 private long ComputeKeyPart(double value)
 {
  // The exponent is chosen so the quotient lies between 100000 and 1000000. Inputs that differ
  // only past the sixth significant digit give the same part, e.g. 4.4 and 4.4000004 both give
  // 440000.
  double exponent = System.Math.Floor(System.Math.Log10(value)) - 5.0; 
  return (long)(System.Math.Round((value / System.Math.Pow(10.0, exponent))));
 }

 private int RegisterKey(Dictionary<long, long> keys, double first, double second)
 {
  // The first part is shifted seven decimal places so it cannot overlap the second, which is at
  // most 1000000; length 12 and width 4.4 give 120000 * 10000000 + 440000 = 1200000440000. Key and
  // value are stored equal, so the value check finds duplicates, and the returned count includes
  // this key whether or not it was new.
  long key = (((ComputeKeyPart(first) * 10000000L) + ComputeKeyPart(second)));
  if (keys.ContainsValue(key) == false)
  {
   keys.Add(key, key);
  }
  return (keys.Count);
 }

 private int CompareLabels(string first, string second)
 {
  // Shorter labels sort first, so "9" comes before "10"; only labels of equal length fall back to
  // String.Compare.
  int result = System.Math.Sign(first.Length - second.Length);
  if (result == 0)
  {
   result = System.String.Compare(first, second);
  }
  return (result);
 }

 private void NormalizeOrder()
 {
  LabeledArc current, other;
  int index, otherIndex;
  LabeledArc[] arcs;
  int count, group;
  // Holds a copy of the current arc so its X and container index can still be given to the other
  // arc after the current one has been overwritten.
  LabeledArc temp = new LabeledArc(0.0, 0.0);
  arcs = new LabeledArc[nodeCount];
  count = 0;
  // Collects the placed arcs container by container, in the order of the forward group lists, so
  // the array follows container order.
  for (group = 0; group < GetDimensions().GetCount(); group++)
  {
   IndexCollection members = (IndexCollection)(forwardGroups[group]);
   index = 0;
   while (index < members.GetCount())
   {
    current = (LabeledArc)(entries[members[index]]);
    if (current.IsLocked2())
    {
     arcs[count] = current;
     count++;
    }
    index++;
   }
  }
  // Every placed arc is compared with every other one, including itself; a self-comparison yields
  // order 0, so no swap happens.
  index = 0;
  while (index < nodeCount)
  {
   current = arcs[index];
   otherIndex = 0;
   while (otherIndex < nodeCount)
   {
    other = arcs[otherIndex];
    // Arcs count as interchangeable only when width, both angles (within tolerance) and both flags
    // agree, so exchanging their X and container index leaves the cut geometry unchanged and only
    // moves the labels.
    if (MathTools.AlmostEquals(current.GetWidth(), other.GetWidth()) && MathTools.AlmostEquals(current.startAngle, other.startAngle) &&
     MathTools.AlmostEquals(current.endAngle, other.endAngle) && (current.isMirrored == other.isMirrored) && (current.showLabel == other.showLabel))
    {
     int order = CompareLabels(current.GetLabelText(), other.GetLabelText());
     if (order < 0)
     {
      temp.CopyFrom(current);
      current.SetX(other.GetX());
      current.SetLabelIndex(other.GetLabelIndex());
      other.SetX(temp.GetX());
      other.SetLabelIndex(temp.GetLabelIndex());
      // The array slots exchange objects as well, so arcs[index] refers to the arc now at the
      // swapped position and later comparisons in this row continue from it. Container indexes
      // change here, which is why Execute rebuilds the group lists afterwards.
      arcs[otherIndex] = current;
      current = other;
      arcs[index] = current;
     }
    }
    otherIndex++;
   }
   index++;
  }
 }

 /// <summary>
 /// Rebuilds the per-container lists from scratch. Only IsLocked2 items are listed, and each item's
 /// GetLabelIndex must be a valid container index.
 /// </summary>
 private void BuildGroupIndex()
 {
  LabeledArc arc;
  int index;
  forwardGroups.Clear();
  backwardGroups.Clear();
  {
   for (index = 0; index < GetDimensions().GetCount(); index++)
   {
    forwardGroups.Add(new IndexCollection());
    backwardGroups.Add(new IndexCollection());
   }
  }
  index = 0;
  while (index < entries.GetCount())
  {
   arc = (LabeledArc)(entries[index]);
   if (arc.IsLocked2())
   {
    forwardGroups[arc.GetLabelIndex()].Add(index);
   }
   index++;
  }
  index = 0;
  while (index < reverseEntries.GetCount())
  {
   arc = (LabeledArc)(reverseEntries[index]);
   if (arc.IsLocked2())
   {
    backwardGroups[arc.GetLabelIndex()].Add(index);
   }
   index++;
  }
 }

 private bool CheckNonNegative(string name, double value, ref string message)
 {
  // Zero passes; on failure the message becomes "name: value" and the caller stops at the first
  // negative setting.
  if (value < 0.0)
  {
   message = string.Format("{0}: {1}", name, value);
   return (false);
  }
  return (true);
 }

 /// <summary>
 /// Returns an empty string when all settings are non-negative, otherwise the message for the first
 /// negative one in this fixed order, so only one problem is reported per call.
 /// </summary>
 private string ValidateInput()
 {
  //Check for negative input parameters --->
  string message = string.Empty;
  if (CheckNonNegative("Minimum length", GetConfig().GetMarginLeft(), ref message) == false)
  {
   return (message);
  }
  if (CheckNonNegative("Minimum reused length", GetConfig().GetMarginTop(), ref message) == false)
  {
   return (message);
  }
  if (CheckNonNegative("Minimum waste length", GetConfig().GetMarginRight(), ref message) == false)
  {
   return (message);
  }
  if (CheckNonNegative("Cutting tool width", GetConfig().GetMarginBottom(), ref message) == false)
  {
   return (message);
  }
  if (CheckNonNegative("Maximum distance between slightly different lengths (Major)", GetConfig().GetOffset(), ref message) == false)
  {
   return (message);
  }
  if (CheckNonNegative("Maximum pattern combining offset (Minor)", GetConfig().GetScaleFactor(), ref message) == false)
  {
   return (message);
  }
  return (message);
 }

 public string Execute(bool finalRun)
 {
  elapsedSeconds = 0.0;
  // DateTime ticks are 100 ns each, so dividing the difference by 1e7 later gives seconds.
  long startTicks = System.DateTime.Now.Ticks;

  // Both early returns happen before ShiftRight and before any list is touched, so the results of
  // an earlier run stay in place.
  if (GetConfig().GetSeries().GetCount() == 0)
  {
   return (StringResolver.Resolve(-605691021));
  }

  {
   string error;
   //Check for negative input parameters --->
   error = ValidateInput();
   if (string.IsNullOrEmpty(error) == false)
   {
    return (error);
   }
  }

  finalPass = finalRun;
  // Every path after this point calls ShiftLeft exactly once (on success and on failure), keeping
  // the document's shift balanced.
  GetConfig().ShiftRight();


  SolverBase2 solver;
  solver = Builder.Create(finalRun, GetConfig().GetMaxItems(), GetStats(), GetReverseEntries(), GetGroups(), GetConfig().GetMarginLeft(), GetConfig().GetMarginTop(),
   GetConfig().GetMarginRight(), GetConfig().GetMarginBottom(), GetConfig().GetScaleFactor(), GetConfig().GetBarWidth(), GetConfig().GetSelectedIndex(), GetConfig().DecimalPlaces, GetConfig().GetLabelOffset(),
   GetConfig().GetOffset(), GetConfig().IsLocked(), GetConfig().IsSelectable(), GetConfig().IsFrozen(), GetConfig().IsInverted(), GetConfig().GetStartOffset(), GetConfig().GetLineWidth(), GetConfig().IsPrinting(), GetConfig().IsExporting());
  solver.SetCheckingEnabled(GetConfig().IsAutoScale());
  // Cleared after the builder has received the list, so leftovers from an earlier run are not
  // mixed into this one.
  GetReverseEntries().ClearItems();
  // Entries and containers are filled from the document and then handed to the solver, so the
  // solver works on these same lists.
  GetConfig().WriteAllSeries(GetEntries());
  solver.SetSolutionSet(GetEntries());
  GetConfig().AddSeriesLabels(GetDimensions());
  solver.SetContainers(GetDimensions());
  // Cleared before solving so a failed run cannot leave the previous result visible.
  evaluator = null;
  GetStats().Reset();
  solver.SetRotationMode(GetConfig().GetAlignment());
  solver.SetPrepared(GetConfig().ShowGrid());
  Options options = new Options();
  if (CalcStateCallback != null)
  {
   options.Callback = CalcStateCallback;
   solver.SetState(options);
  }
  PackingLayout layout = null;
  // A non-zero page index runs a PackingLayout against the solver before Solve; the solver must
  // then be a CutSolverBase, or the cast throws.
  if (GetConfig().GetPageIndex() != 0)
  {
   layout = new PackingLayout();
   layout.Run((CutSolverBase)solver, finalRun, GetConfig().GetPageIndex(), GetConfig().IsReadOnly());
  }

  if (solver.Solve() == true)
  {
   // Read only on success, so a failed run keeps the previous ratio.
   ratio = ((CutSolverBase)solver).GetUnitScale();

   nodeCount = solver.GetFinalCount();
   GetConfig().ShiftLeft();
   // Both lists are shifted back; the last argument separates the leftover list from the main one.
   GetConfig().ShiftItems(GetEntries(), finalRun, false);
   GetConfig().ShiftItems(GetReverseEntries(), finalRun, true);
   GetConfig().FitBounds(solver.GetContainers());
   GetStats().Evaluate(
    GetConfig().GetMarginLeft(), GetConfig().GetMarginTop(), GetConfig().GetMarginRight(), GetConfig().GetMarginBottom(), GetConfig().GetOffset(), solver.GetContainers());

   if (solver.GetEvaluator() != null)
   {
    solver.GetEvaluator().Configure(GetConfig().GetMarginLeft(), GetConfig().GetMarginTop(), GetConfig().GetOffset());
   }
   if (solver.GetCurrentItem() != null)
   {
    GetConfig().GetOriginFrame().SetHeight(solver.GetCurrentItem().GetHeight());
   }
   else
   {
    GetConfig().GetOriginFrame().SetHeight(0.0);
   }
   GetConfig().GetOriginFrame().SetPrecision(solver.GetPrecisionLevel());
   GetConfig().SetZoomLevel(solver.GetUtilization());
   evaluator = solver.GetEvaluator();
   GetConfig().DrawGridLines(solver.GetContainers(), GetScratch(), GetConfig().GetOffset(), GetStats().GetOutput());
   // Time is taken here, so BuildMaps, BuildGroupIndex and NormalizeOrder are not counted in the
   // elapsed seconds.
   startTicks = System.DateTime.Now.Ticks - startTicks;
   elapsedSeconds = (double)startTicks / 1e7;
   // Maps first, then group lists; the lists must be rebuilt after NormalizeOrder because it
   // changes container indexes.
   BuildMaps();
   BuildGroupIndex();
   // Label normalisation runs only on a final run whose label offset is exactly zero.
   if (finalRun && (GetConfig().GetLabelOffset() == 0.0))
   {
    NormalizeOrder();
    BuildGroupIndex();
   }
   return (string.Empty);
  }
  {
   // On failure the shift is balanced and the entries are cleared, so HasEntries turns false and
   // the TryGet queries return false; the solver's message is returned as the error.
   GetConfig().ShiftLeft();
   GetEntries().ClearItems();
   return (solver.GetErrorMessage());
  }
 }

 public void Reset()
 {
  // Clears the document and all input and result lists, including both key sets. The maps, group
  // lists, node count and current result are left as they are until the next successful Execute.
  GetConfig().ResetDefaults();
  GetReverseEntries().ClearItems();
  GetEntries().ClearItems();
  GetStats().Reset();
  GetScratch().Reset();
  GetDimensions().ClearAll();
  GetGroups().Clear();
  pairKeys.Clear();
  countKeys.Clear();

 }

 public bool TryAddPair(double length, double width, int count, string label, bool flag)
 {
  // Same as the detailed form with empty info and note.
  return TryAddPairDetailed(length, width, count, label, string.Empty, string.Empty, flag);
 }

 public bool TryAddPairDetailed(double length, double width, int count, string label, string info, string note, bool flag)
 {
  //Stock pieces can be from 1 up to 100.000.000 pieces of each length. 
  if (GetConfig().GetSeries().GetCount() >= 100000000)
  {
   return (false);
  }
  // This check must come before RegisterKey because ComputeKeyPart cannot take a zero value.
  if (MathTools.IsNearZero(length) || MathTools.IsNearZero(width))
  {
   return (false);
  }
  if (RegisterKey(pairKeys, length, width) > maxPairs)
  {
   return (false);
  }
  GetConfig().AddCategories(length, width, count, label, info, note, flag);
  return (true);
 }

 public bool TryAddSingle(double length, int count, double start, double end, string label, string info, string note)
 {
  //Stock pieces can be from 1 up to 100.000.000 pieces of each length. 
  if (GetConfig().GetSeries().GetCount() >= 100000000)
  {
   return (false);
  }
  if (MathTools.IsNearZero(length))
  {
   return (false);
  }
  // Single lengths share pairKeys with TryAddPair under width 1.0, so a single length 12 and a
  // pair (12, 1) make one key and count once against maxPairs.
  if (RegisterKey(pairKeys, length, 1.0) > maxPairs)
  {
   return (false);
  }
  GetConfig().AddDataPoints(length, count, start, end, label, info, note);
  return (true);
 }

 public bool TryAddCount(double length, double width, int count, string label, int value)
 {
  //Stock pieces can be from 1 up to 100.000.000 pieces of each length. 
  if (GetConfig().GetAnnotations().GetCount() >= 100000000)
  {
   return (false);
  }
  if (MathTools.IsNearZero(length) || MathTools.IsNearZero(width))
  {
   return (false);
  }
  if (RegisterKey(countKeys, length, width) > maxCount)
  {
   return (false);
  }
  GetConfig().AddRows(length, width, count, label, value);
  return (true);
 }

 public bool TryGetEntry(int index, out int group, out double width, out double height, out double x, out double y, out bool swapped, out string label)
 {
  swapped = false; group = -1; x = 0.0; y = 0.0; height = 0.0; width = 0.0; label = string.Empty;
  // Uses the BuildMaps encoding: a non-negative index is a placed entry, a negative one is decoded
  // with -1 - index, so -4 means unplaced entry 3.
  bool placed = (index >= 0);
  if (placed == false)
  {
   index = -1 - index;
  }
  // No entries or an out-of-range position returns false with all outputs at their defaults.
  if (HasEntries() == false || index < 0 || index >= entries.GetCount())
  {
   return (false);
  }
  LabeledArc arc = (LabeledArc)(entries[index]);
  if (placed == true)
  {
   swapped = arc.IsSwapped(); group = arc.GetLabelIndex(); x = arc.GetX(); y = arc.GetY(); label = arc.GetLabelText();
   // Swapped pieces report width and height exchanged, so the caller gets the size as laid out.
   if (swapped == true)
   { width = arc.GetHeight(); height = arc.GetWidth(); }
   else
   { height = arc.GetHeight(); width = arc.GetWidth(); }
  }
  else
  {
   // Unplaced entries still report label and size, and swapped then carries IsVisible; the method
   // returns false for them as well.
   label = arc.GetLabelText(); height = arc.GetHeight(); width = arc.GetWidth(); swapped = arc.IsVisible();
  }
  return (placed);
 }

 public bool TryGetEntryDetail(int index, out int group, out double width, out double start, out double end, out double x, out string label, out bool mirrored, out bool showLabel)
 {
  group = -1; x = 0.0; width = 0.0; start = 0.0; end = 0.0; label = string.Empty;
  mirrored = false; showLabel = false;
  // Same index encoding as TryGetEntry; group, position and the two flags are filled only for
  // placed entries.
  bool placed = (index >= 0);
  if (placed == false)
  {
   index = -1 - index;
  }
  if (HasEntries() == false || index < 0 || index >= entries.GetCount())
  {
   return (false);
  }
  LabeledArc arc = (LabeledArc)(entries[index]);
  if (placed == true)
  {
   group = arc.GetLabelIndex(); x = arc.GetX(); label = arc.GetLabelText();
   width = arc.GetWidth(); start = arc.startAngle; end = arc.endAngle;
   mirrored = arc.isMirrored;
   showLabel = arc.showLabel;
  }
  else
  {
   label = arc.GetLabelText(); width = arc.GetWidth(); start = arc.startAngle; end = arc.endAngle;
  }
  return (placed);
 }

 public double ComputeRatio(int group)
 {
  int index;
  IndexCollection members;
  double area;
  // The group must be a valid container index, since this indexes the backward lists directly.
  IndexCollection rest = backwardGroups[group];
  double total, remaining;
  // Only the first leftover of the group counts; with none it is 0.
  remaining = ((rest.GetCount() > 0) ? (reverseEntries[rest[0]].GetWidth()) : 0.0);
  total = GetDimensions()[group].GetWidth();

  // With a zero label offset the result is 1 minus leftover over container width, e.g. 1200 left
  // of 6000 gives 0.8 and no leftover gives 1.0. Otherwise the areas of the group's placed entries
  // are summed and divided by container width times label offset.
  if (GetConfig().GetLabelOffset() == 0.0)
  {
   return (1.0 - (remaining / total));
  }
  members = new IndexCollection();
  FillForward(group, members);
  area = 0.0;
  for (index = 0; index < members.GetCount(); index++)
  {
   LabeledArc arc = (LabeledArc)(entries[members[index]]);
   area += arc.ComputeArea();
  }
  return (area / (total * GetConfig().GetLabelOffset()));
 }

 public bool TryGetSecond(int index, out int group, out double width, out double start, out double x, out string label)
 {
  group = -1;  width = 0.0; start = 0.0; x = 0.0;  label = string.Empty;
  // Indexes reverseEntries directly without the sign encoding, but still requires the main entries
  // to be non-empty.
  if (HasEntries() == false || index >= reverseEntries.GetCount())
  {
   return (false);
  }
  LabeledArc arc = (LabeledArc)(reverseEntries[index]);
  group = arc.GetLabelIndex();
  x = arc.GetX();
  label = arc.GetLabelText();
  width = arc.GetWidth();
  start = arc.startAngle;
  return (true);
 }

 public bool TryGetSecondDetail(int index, out int group, out double width, out double height, out double x, out double y, out string label)
 {
  group = -1; x = 0.0; y = 0.0; height = 0.0; width = 0.0; label = string.Empty;
  if (HasEntries() == false || index >= reverseEntries.GetCount())
  {
   return (false);
  }
  LabeledArc arc = (LabeledArc)(reverseEntries[index]);
  group = arc.GetLabelIndex();
  x = arc.GetX(); y = arc.GetY();
  label = arc.GetLabelText();
  height = arc.GetHeight();
  width = arc.GetWidth();
  return (true);
 }

 public void FillForward(int group, IndexCollection target)
 {
  // An out-of-range group clears the target, so the caller never keeps stale indexes.
  if ((group >= 0) && (group < forwardGroups.Count))
  {
   target.Assign(forwardGroups[group]);
  }
  else
  {
   target.Clear();
  }
 }

 public void FillBackward(int group, IndexCollection target)
 {
  if ((group >= 0) && (group < backwardGroups.Count))
  {
   target.Assign(backwardGroups[group]);
  }
  else
  {
   target.Clear();
  }
 }

 /// <summary>
 /// Returns the stored list itself, so changes by the caller alter the group index; out-of-range
 /// groups give null.
 /// </summary>
 public IndexCollection GetForwardGroup(int group)
 {
  if ((group >= 0) && (group < forwardGroups.Count))
  {
   return (forwardGroups[group]);
  }
  return (null);
 }

 public IndexCollection GetBackwardGroup(int group)
 {
  if ((group >= 0) && (group < backwardGroups.Count))
  {
   return (backwardGroups[group]);
  }
  return (null);
 }

 public int GetForwardCount(int group)
 {
  if ((group >= 0) && (group < forwardGroups.Count))
  {
   return (forwardGroups[group].GetCount());
  }
  return (0);
 }

 public int GetForwardItem(int group, int index)
 {
  // Returns -1 for an invalid group or position, and 0 counts for an invalid group in
  // GetForwardCount.
  if ((group >= 0) && (group < forwardGroups.Count))
  {
   IndexCollection members = forwardGroups[group];
   if ((index >= 0) && (index < members.GetCount()))
   {
    return (members[index]);
   }
   return (-1);
  }
  return (-1);
 }

 public int GetNodeCount()
 {
  return (nodeCount);
 }

 public int GetSize()
 {
  return (GetDimensions().CountSelected());
 }

 public GeometryCollection GetStats()
 {
  return (stats);
 }

 public IndexedResultSet GetScratch()
 {
  return (scratch);
 }

 public ItemList GetEntries()
 {
  return (entries);
 }

 public ItemList GetReverseEntries()
 {
  return (reverseEntries);
 }

 public SortableItemList GetDimensions()
 {
  return (dimensions);
 }

 public List<GridOffset> GetGroups()
 {
  return (groups);
 }

 public ChartDocument GetConfig()
 {
  return (document);
 }

 public void SetConfig(ChartDocument value)
 {
  document = value;
 }

 public ColumnBase GetCurrentResult()
 {
  return (evaluator);
 }

 public double GetElapsedSeconds()
 {
  return (elapsedSeconds);
 }

 /// <summary>
 /// Indexed by tag; negative values are -1 - position for unplaced entries.
 /// </summary>
 public IndexCollection GetForwardMap()
 {
  return (forwardMap);
 }

 public IndexCollection GetBackwardMap()
 {
  return (backwardMap);
 }

 public int GetMaxPairs()
 {
  return (maxPairs);
 }

 public void SetMaxPairs(int value)
 {
  maxPairs = value;
 }

 public int GetMaxCount()
 {
  return (maxCount);
 }

 public void SetMaxCount(int value)
 {
  maxCount = value;
 }

 public bool HasEntries()
 {
  return (GetEntries().GetCount() > 0);
 }

 public double GetRatio()
 {
  return (ratio);
 }

 public bool IsFinalPass()
 {
  return (finalPass);
 }
}
//==================================================

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SortedPlan : SlotTable
{
 /// <summary>
 /// Sum of all amounts passed to AddOrIncrement, returned by GetUsedCount.
 /// </summary>
 private int usedCount = 0;
 /// <summary>
 /// Parallel per-slot rows: keys[s], counts[s] and used[s] describe one key, and lookup maps each
 /// key to its slot s for ceiling searches.
 /// </summary>
 private IndexCollection keys = new IndexCollection();
 private IndexCollection counts = new IndexCollection();
 private IndexCollection used = new IndexCollection();
 private BucketIndex lookup = new BucketIndex();
 /// <summary>
 /// Maps weights to slot numbers; filled on the first FindMatchIndex call while empty, then reused.
 /// </summary>
 private BucketIndex weightLookup = new BucketIndex();

 /// <summary>
 /// Starts with capacity 0; the first key added becomes the capacity.
 /// </summary>
 public SortedPlan()
  : base(0)
 {
 }

 protected override void OnSlotMoved(int key, int amount)
 {
  int slot;
  // The amount goes to the slot of the smallest key that is not below the given key.
  lookup.Ceiling(key, out slot);
  used[slot] += amount;
 }

 public override void ClearAll()
 {
  // Resets only the used counts; keys and totals stay.
  base.ClearAll();
  for (int index = 0; index < used.GetCount(); index++)
  {
   used[index] = 0;
  }
 }

 protected override int AdjustCapacity(int key)
 {
  return (FindNextIndex(key));
 }

 /// <summary>
 /// Walks keys upward from start and returns the first one that still has unused count and whose
 /// distance from start is within the gap; returns 0 when no key is left. Because key++ runs after
 /// a rejection, the next ceiling search starts past it: with 6000 full and 6500 free, start 5800
 /// returns 6500 if a gap of 700 is allowed.
 /// </summary>
 public int FindNextIndex(int start)
 {
  int slot;
  int key = start;
  for (; ; key++)
  {
   key = lookup.Ceiling(key, out slot);
   if (SortedMultiSet<int>.IsSentinel(slot))
   {
    return (0);
   }
   if ((used[slot] < counts[slot]) && IsWithinGap(key - start))
   {
    return (key);
   }
  }
 }

 /// <summary>
 /// In exact mode a key that is absent gives -1; otherwise the slot of the ceiling key is returned,
 /// or -1 when the key is above every stored key.
 /// </summary>
 public int LookupKeyIndex(int key, bool exact)
 {
  if (exact == true)
  {
   if (lookup.Contains(key) == false)
   {
    return (-1);
   }
  }
  int slot;
  lookup.Ceiling(key, out slot);
  if (SortedMultiSet<int>.IsSentinel(slot) == false)
  {
   return (slot);
  }
  return (-1);
 }

 public void AddOrIncrement(int key, int amount)
 {
  // The running total grows even when the key already exists.
  usedCount += amount;
  int slot = LookupKeyIndex(key, true);
  if (slot != -1)
  {
   counts[slot] += amount;
   return;
  }
  if (keys.GetCount() == 0)
  {
   capacity = key;
  }
  // New keys are appended, so slot numbers follow insertion order and are not sorted until
  // Rebuild.
  keys.Add(key);
  counts.Add(amount);
  lookup.Add(key, counts.GetCount() - 1);
  used.Add(0);
 }

 /// <summary>
 /// Returns the first slot, in lookup order, with exactly this weight, no owner (-1) and equal
 /// upper and lower slack, or -1 if none.
 /// </summary>
 public int FindMatchIndex(int weight, int upperSlack, int lowerSlack)
 {
  int index;
  if (weightLookup.IsEmpty())
  {
   for (index = 0; index < GetWeights().GetCount(); index++)
   {
    weightLookup.Add(GetWeights()[index], index);
   }
  }
  IndexCollection candidates = weightLookup.GetValues(weight);
  if (candidates == null || candidates.GetCount() == 0)
  {
   return (-1);
  }
  {
   int candidate;
   int position = 0;
   for (; position < candidates.GetCount(); position++)
   {
    candidate = candidates[position];
    if ((GetOwners()[candidate] == -1) && (GetUpperSlack()[candidate] == upperSlack) && (GetLowerSlack()[candidate] == lowerSlack))
    {
     return (candidate);
    }
   }
  }
  return (-1);
 }

 /// <summary>
 /// Sorts the keys through an index permutation and applies the same permutation to counts and used
 /// so rows stay aligned, then rebuilds lookup so slot numbers match the new positions.
 /// </summary>
 public void Rebuild()
 {
  IndexCollection order = new IndexCollection();
  order.ResetToIdentity(keys.GetCount());
  keys.SortIndirectSwap(order, false);
  keys.Permute(order);
  counts.Permute(order);
  used.Permute(order);
  {
   lookup.Clear();
   for (int index = 0; index < keys.GetCount(); index++)
   {
    lookup.Add(keys[index], index);
   }
  }
 }

 /// <summary>
 /// Maps each slot's capacity to its ceiling key; the larger key sorts first, and on equal keys the
 /// larger count sorts first, since second minus first is positive when second is larger.
 /// </summary>
 private int CompareSlots(int first, int second)
 {
  int firstIndex = LookupKeyIndex(GetCapacities()[first], false);
  int secondIndex = LookupKeyIndex(GetCapacities()[second], false);
  int result = keys[secondIndex] - keys[firstIndex];
  if (result == 0)
  {
   result = GetCounts()[second] - GetCounts()[first];
  }
  return (result);
 }

 public void Sort()
 {
  ReindexWith(new IntCompareHandler(CompareSlots));
 }

 public void CopyFrom(SortedPlan source)
 {
  // Copies the base table and every own row, the lookup and the weight index, so the copy needs no
  // lazy rebuild.
  base.CopyFrom(source);
  keys.Assign(source.keys);
  counts.Assign(source.counts);
  used.Assign(source.used);
  lookup.CopyFrom(source.lookup);
  usedCount = source.usedCount;
  weightLookup.CopyFrom(source.weightLookup);
 }

 public SortedPlan Clone2()
 {
  SortedPlan copy = new SortedPlan();
  copy.CopyFrom(this);
  return (copy);
 }

 /// <summary>
 /// Builds a new table with capacity limit and this table's settings, creating the search state
 /// first when a block size is set. Free slots whose weight fits and whose leftover is within the
 /// gap are added in free-list order, and selected gets their source slot numbers in that same
 /// order, so selected[i] matches the i-th added entry.
 /// </summary>
 public SlotTable Subset(int limit, IndexCollection selected)
 {
  SlotTable result = new SlotTable(limit);
  if (selected != null)
  {
   selected.SetCount(0);
  }
  result.SetMaxGap(GetMaxGap());
  result.SetBlockSize(GetBlockSize());
  result.SetThreshold(GetThreshold());
  if (GetBlockSize() > 0 && GetSearchState() == null)
  {
   EnsureSearchState();
  }
  result.SetSearchState(GetSearchState());
  result.SetScaleBase(GetScaleBase());
  result.SetScaleExponent(GetScaleExponent());
  result.SetStrictMatch(GetStrictMatch());
  result.SetMirrorMode(GetMirrorMode());
  result.SetAllowBothSides(GetAllowBothSides());
  {
   for (int slot = GetFirstFree(); slot != -1; slot = FindNextFree(slot))
   {
    if (GetWeights()[slot] <= limit && IsWithinGap(limit - GetWeights()[slot]))
    {
     if (selected != null)
     {
      selected.Add(slot);
     }
     result.AddEntryExact(GetWeights()[slot], GetUpperSlack()[slot], GetLowerSlack()[slot], GetUpperPenalty()[slot], GetLowerPenalty()[slot]);
    }
   }
  }
  return (result);
 }

 /// <summary>
 /// Collects, in slot order, the weights of free slots not above limit; slots, when given, gets the
 /// matching slot numbers at the same positions.
 /// </summary>
 public void FilterInto(IndexCollection weights, IndexCollection slots, int limit)
 {
  weights.EnsureCapacity(GetWeights().GetCapacity());
  weights.SetCount(0);
  if (slots != null)
  {
   slots.EnsureCapacity(weights.GetCapacity());
   slots.SetCount(0);
  }
  for (int slot = 0; slot < GetWeights().GetCount(); slot++)
  {
   if (GetWeights()[slot] <= limit && IsFree(slot))
   {
    weights.Add(GetWeights()[slot]);
    if (slots != null)
    {
     slots.Add(slot);
    }
   }
  }
 }

 public void FilterInto(IndexCollection weights)
 {
  FilterInto(weights, null, int.MaxValue);
 }

 public IndexCollection GetKeys()
 {
  return (keys);
 }

 public IndexCollection GetCounts2()
 {
  return (counts);
 }

 public IndexCollection GetUsed()
 {
  return (used);
 }

 public BucketIndex GetLookup()
 {
  return (lookup);
 }

 [System.Runtime.CompilerServices.SpecialName]
 public override int GetUsedCount()
 {
  return (usedCount);
 }
}
//==================================================

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class TreeFingerprinter : ComponentTree
{
 /// <summary>
 /// One fingerprint per item, kept aligned with Items when SortByWeight reorders them.
 /// </summary>
 private string[] fingerprints;
 private IndexCollection order = new IndexCollection();
 private int startIndex;
 /// <summary>
 /// Per-node texts of one layout; they are sorted before joining, so the fingerprint does not
 /// depend on visit order.
 /// </summary>
 private List<string> parts = new List<string>();
 /// <summary>
 /// Must be set through SetBlocks before Prepare; GroupRuns appends to it.
 /// </summary>
 private List<GridOffset> blocks;
 private StringBuilder builder = new StringBuilder();
 /// <summary>
 /// When positive, a run of equal fingerprints is split every minRun items.
 /// </summary>
 public int minRun;
 private TreeLayout layout = new TreeLayout();

 /// <summary>
 /// Chooses the straight walk along left links instead of TreeLayout for positional fingerprints.
 /// </summary>
 public bool useLinearWalk;

 public TreeFingerprinter()
 {
 }

 /// <summary>
 /// The right child sits past this node along the current direction and flips the direction; the
 /// left child sits on the other axis and keeps it. For a horizontal node at (0,0) sized 300 by 50,
 /// the right child starts at (300,0) vertically and the left at (0,50) horizontally.
 /// </summary>
 private void VisitChildren(TreeNode node, int x, int y, int width, int height, bool horizontal)
 {
  if (node.GetRight() != null)
  {
   if (horizontal == true)
   { VisitNode(node, node.GetRight(), x + width, y, !horizontal); }
   else
   { VisitNode(node, node.GetRight(), x, y + height, !horizontal); }
  }
  if (node.GetLeft() != null)
  {
   if (horizontal == true)
   { VisitNode(node, node.GetLeft(), x, y + height, horizontal); }
   else
   { VisitNode(node, node.GetLeft(), x + width, y, horizontal); }
  }
 }

 private void VisitNode(TreeNode parent, TreeNode node, int x, int y, bool horizontal)
 {
  DualValueNode split;
  // Terminal nodes are splits and write no text; they only move the position by their stored
  // values. Other nodes write one part and pass their computed end and start values to
  // VisitChildren as width and height.
  if (node.IsTerminal())
  {
   split = (DualValueNode)node;
   if (node.GetLeft() != null)
   {
    if (horizontal == true)
    { VisitNode(node, node.GetLeft(), x, y + split.GetStoredValue(), horizontal); }
    else
    { VisitNode(node, node.GetLeft(), x + split.GetValue2(), y, horizontal); }
   }
   if (node.GetRight() != null)
   {
    if (horizontal == true)
    { VisitNode(node, node.GetRight(), x + split.GetValue2(), y, !horizontal); }
    else
    { VisitNode(node, node.GetRight(), x, y + split.GetStoredValue(), !horizontal); }
   }
  }
  else
  {
   int width = GetOwner().GetEvaluator().GetNodeStore().ComputeEndValue(node);
   int height = GetOwner().GetEvaluator().GetNodeStore().ComputeStartValue(node);
   parts.Add(FormatNode(x, y, node));
   VisitChildren(node, x, y, width, height, horizontal);
  }
 }

 private void VisitLayout(TreeNode parent, LayoutNode layoutNode)
 {
  // Each layout node's tree is visited at the node's placed coordinates, then both child layouts
  // are visited; null ends a branch.
  if (layoutNode == null)
  {
   return;
  }
  VisitNode(parent, layoutNode.Owner.Root, layoutNode.X, layoutNode.Y, layoutNode.Owner.IsHorizontal);
  VisitLayout(layoutNode.Owner.Root, layoutNode.LeftChild);
  VisitLayout(layoutNode.Owner.Root, layoutNode.RightChild);
  return;
 }

 private string FormatNode(int x, int y, TreeNode node)
 {
  // Six numbers (end value, start value, two angles, x, y) followed by a literal "{", which "{{"
  // escapes, e.g. "300 50 0 0 10 20 {".
  string format = "{0} {1} {2} {3} {4} {5} {{";
  string text;
  text = string.Format(format, GetOwner().GetEvaluator().GetNodeStore().ComputeEndValue(node), GetOwner().GetEvaluator().GetNodeStore().ComputeStartValue(node),
      GetOwner().GetEvaluator().GetNodeStore().GetFirstAngle(node), GetOwner().GetEvaluator().GetNodeStore().GetSecondAngle(node), x, y);
  return (text);
 }

 /// <summary>
 /// Follows left links and places each node at a growing position with y fixed at 0; the step is
 /// Value2 for terminal nodes or the end value otherwise. The position carries on across chained
 /// roots instead of restarting.
 /// </summary>
 private void WalkLinear(NodeChain chain)
 {
  int step;
  int position = 0;
  while (chain != null)
  {
   TreeNode node = chain.Root;
   while (node != null)
   {
    if (node.IsTerminal())
    { step = ((DualValueNode)node).GetValue2(); }
    else
    { step = GetOwner().GetEvaluator().GetNodeStore().ComputeEndValue(node); }
    parts.Add(FormatNode(position, 0, node));
    node = node.GetLeft();
    position = position + step;

   }
   chain = chain.GetNext();
  }
  return;
 }

 private void BuildLayoutFingerprint(NodeChain chain)
 {
  // Parts are cleared here, while the builder is cleared after the walk, and each sorted part is
  // followed by ';'.
  parts.Clear();
  if (useLinearWalk == false)
  {
   LayoutNode root = layout.Layout(chain, false, 0, 0, 0);
   VisitLayout(null, root);
  }
  else
  {
   WalkLinear(chain);
  }
  parts.Sort();
  builder.Length = 0;
  for (int index = 0; index < parts.Count; index++)
  {
   builder.Append(parts[index]);
   builder.Append(';');
  }
 }

 /// <summary>
 /// Pre-order text at position (0,0), so only the structure counts: node text, then 'C' and the
 /// right subtree, then the left subtree with no marker.
 /// </summary>
 private void AppendNode(TreeNode node)
 {
  string text = FormatNode(0, 0, node);
  builder.Append(text);

  if (node.GetRight() != null)
  {
   builder.Append('C');
   AppendNode(node.GetRight());
  }
  if (node.GetLeft() != null)
  {
   AppendNode(node.GetLeft());
  }
 }

 private void AppendChain(NodeChain chain)
 {
  // Writes 'T' before each chain root and 'R' before a branch chain, then moves on to the next
  // chain.
  while (chain != null)
  {
   builder.Append('T');
   AppendNode(chain.Root);
   if (chain.GetBranch() != null)
   {
    builder.Append('R');
    AppendChain(chain.GetBranch());
   }
   chain = chain.GetNext();
  }
 }

 private void BuildFingerprints(CutSequence sequence, bool useLayout)
 {
  // Builds one fingerprint per sequence item; useLayout chooses positional texts over the
  // structural form.
  fingerprints = new string[sequence.GetCount()];
  for (int index = 0; index < sequence.GetCount(); index++)
  {
   builder.Length = 0;
   if (useLayout)
   {
    BuildLayoutFingerprint(sequence[index]);
   }
   else
   {
    AppendChain(sequence[index]);
   }
   fingerprints[index] = builder.ToString();
  }
 }

 private int CompareOrder(int first, int second)
 {
  // Both arguments are looked up through order before weights and fingerprints are read.
  first = order[first];
  second = order[second];
  double firstWeight = Items.GetWeights()[first];
  double secondWeight = Items.GetWeights()[second];
  string firstText = fingerprints[first];
  string secondText = fingerprints[second];
  // Heavier items sort first; for nearly equal weights the fingerprint decides in descending
  // string order, so identical fingerprints end up next to each other.
  if (MathTools.AlmostEquals(firstWeight, secondWeight))
  {
   return (secondText.CompareTo(firstText));
  }
  return (System.Math.Sign(secondWeight - firstWeight));
 }

 private void SortByWeight()
 {
  order.SetCount(Items.GetCount());
  {
   for (int index = 0; index < order.GetCount(); index++)
   {
    order[index] = index;
   }
  }
  order.SortWith(new IntCompareHandler(CompareOrder));
  // Items are reordered with the sorted permutation, and the fingerprints are moved with the same
  // permutation through a copy: new position i takes the old fingerprint at order[i].
  Items.Reorder(order);
  {
   string[] previous = new string[order.GetCount()];
   for (int index = 0; index < order.GetCount(); index++)
   {
    previous[index] = fingerprints[index];
   }
   for (int index = 0; index < order.GetCount(); index++)
   {
    int source = order[index];
    fingerprints[index] = previous[source];
   }
  }
 }

 private void GroupRuns()
 { //Group similar patterns after sorting...
  string current = string.Empty;
  int start = -1;
  int length = 0;
  for (int index = 0; index < Items.GetCount(); index++)
  {
   if (fingerprints[index] != current)
   {
    current = fingerprints[index];
    if (start != -1)
    {
     blocks.Add(new GridOffset(startIndex + start, index - start));
    }
    start = index;
   }
   length = index - start;
   if ((minRun > 0) && (length == minRun))
   {
    blocks.Add(new GridOffset(startIndex + start, index - start));
    start = index;
   }
  }
  blocks.Add(new GridOffset(startIndex + start, Items.GetCount() - start));
 }

 private int GetChainTotal(NodeChain chain, bool end)
 {
  // Used as the layout's contour provider; false picks the chain's start total and true its end
  // total.
  if (end == false)
  {
   return (GetOwner().GetEvaluator().GetNodeStore().GetStartTotal(chain));
  }
  return (GetOwner().GetEvaluator().GetNodeStore().GetEndTotal(chain));
 }

 private int GetNodeValue(TreeNode node, bool end)
 {
  if (end == false)
  {
   return (GetOwner().GetEvaluator().GetNodeStore().ComputeStartValue(node));
  }
  return (GetOwner().GetEvaluator().GetNodeStore().ComputeEndValue(node));
 }

 public void Prepare(int offset, bool useLayout)
 {
  // Installs the value handlers before building fingerprints because the layout walk calls them.
  // The order fingerprint, sort, group is required, since grouping needs sorted, aligned
  // fingerprints.
  startIndex = offset;
  layout.ContourProvider = new PartFilterHandler(GetChainTotal);
  layout.LayoutOptions = new ItemFilterHandler(GetNodeValue);
  BuildFingerprints(Items, useLayout);
  SortByWeight();
  GroupRuns();
 }

 public List<GridOffset> GetBlocks()
 {
    return (blocks);
 }

 public void SetBlocks(List<GridOffset> value)
 {
  blocks = value;
 }
}
//==================================================

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SweepRunner2 : SearchBase
{
 protected override void Evaluate()
 {
  int target;
  bool firstFlag, secondFlag;
  // Greedy pass: start at the first free slot, or at the best slot when cross links exist. Each
  // slot joins the last flagged target if there is one, otherwise a new target sized to its
  // weight. The next slot comes from a best fit against the slot's upper value or from Advance,
  // and the loop ends at -1.
  canContinue = false;
  {
   int slot = State.GetFirstFree();
   if (State.HasCrossLinks())
   {
    slot = State.FindBestSlot(0);
   }
   while (slot != -1)
   {
    target = State.FindLastFlagged(slot, out firstFlag, out secondFlag);
    if (target != -1)
    {
     State.AssignWithFlags(slot, target, firstFlag, secondFlag);
    }
    else
    {
     target = State.Allocate(State.GetWeights()[slot]);
     State.AssignWithFlags(slot, target, false, false);
    }
    if (State.HasCrossLinks())
    {
     slot = State.FindBestSlotFor(State.GetUpperValue(slot), slot, ref target);
    }
    else
    {
     State.Advance(ref target, ref slot);
    }
   }
  }
 }
}

//==================================================

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class DefaultHolder
{
}

//==================================================

[System.Runtime.InteropServices.ComVisible(false)]
public abstract class ProcessorBase : PartitionSolver
{
 private bool allowSwap = true;
 private bool allowMove = true;
 private int maxDepth = int.MaxValue;
 private bool skipCheck = false;
 public bool IsMarked = false;
 private int maxCost = int.MaxValue;
 private bool isActive = false;
 private int depthLimit = 0;
 private double costFactor = 1.1;
 private bool isLocked = false;
 private bool useHeuristic = true;
 /// <summary>
 /// Chains of cut trees; SetSections copies into this instance rather than replacing it, so the
 /// reference given to nodeStore stays valid.
 /// </summary>
 protected CutSequence sections = new CutSequence();
 protected ComponentTree nodeStore = new ComponentTree();
 /// <summary>
 /// Tracks unmarked nodes: CreateNode and marking in ApplyNodeState lower it, and unmarking raises
 /// it.
 /// </summary>
 protected int pendingCount = 0;
 public bool IsPending = false;
 public bool IsVisible = false;

 protected ProcessorBase()
 {
 }

 protected TreeNode CreateNode(int value, bool negative)
 {
  // The value is marked as used and counted before the node is built.
  SetMark(value, true);
  pendingCount--;
  return (new TreeNode(value, negative));
 }

 protected override void BuildGroups()
 {
  base.BuildGroups();
  // Points the node store at the current items and this instance's sections after the base has
  // built its groups.
  nodeStore.Nodes = Items;
  nodeStore.Items = GetSections();
 }

 /// <summary>
 /// Only non-terminal nodes change mark and counter. Right subtrees are always walked with
 /// includeLeft true, while the left side is followed only when includeLeft is set, so a false call
 /// skips the root's own left chain.
 /// </summary>
 protected void ApplyNodeState(TreeNode node, bool mark, bool includeLeft)
 {
  if (node == null)
  {
   return;
  }
  if (node.IsTerminal() == false)
  {
   SetMark(node.GetMagnitude(), mark);
   if (mark == true)
   {
    pendingCount--;
   }
   else
   {
    pendingCount++;
   }
  }
  ApplyNodeState(node.GetRight(), mark, true);
  if (includeLeft == true)
  {
   ApplyNodeState(node.GetLeft(), mark, includeLeft);
  }
 }

 /// <summary>
 /// Marks every non-terminal node on both sides without touching pendingCount.
 /// </summary>
 public void MarkNodes(TreeNode node, bool mark)
 {
  if (node == null)
  {
   return;
  }
  if (node.IsTerminal() == false)
  {
   SetMark(node.GetMagnitude(), mark);
  }
  MarkNodes(node.GetRight(), mark);
  MarkNodes(node.GetLeft(), mark);
 }

 public void MarkTrees(NodeChain chain, bool mark)
 {
  if (chain != null)
  {
   MarkNodes(chain.Root, mark);
   MarkTrees(chain.GetBranch(), mark);
   MarkTrees(chain.GetNext(), mark);
  }
 }

 public void MarkSections(CutSequence sequence, int first, int last, bool mark)
 {
  // Inclusive range; the whole-sequence overload passes last as count - 1, so an empty sequence
  // runs no iterations.
  for (int index = first; index <= last; index++)
  {
   MarkTrees(sequence[index], mark);
  }
  return;
 }

 public void MarkSections(CutSequence sequence, bool mark)
 {
  MarkSections(sequence, 0, sequence.GetCount() - 1, mark);
  return;
 }

 /// <summary>
 /// Returns int.MaxValue when the rectangle fits neither as is nor rotated (rotation only when
 /// IsActive). Otherwise returns its height (or width), taking the smaller side when it may rotate;
 /// width 30 and height 50, active, with useHeight gives 30.
 /// </summary>
 protected int ComputeBound(RotatableRect rect, int width, int height, bool useHeight)
 {
  int bound = int.MaxValue;
  if (((rect.Height <= height) && (rect.Width <= width)) || ((rect.IsActive() == true) && (rect.Width <= height) && (rect.Height <= width)))
  {
   if (useHeight == true)
   {
    bound = rect.Height;
    if (rect.IsActive() == true && rect.Width < bound)
    {
     bound = rect.Width;
    }
   }
   else
   {
    bound = rect.Width;
    if (rect.IsActive() == true && rect.Height < bound)
    {
     bound = rect.Height;
    }
   }
  }
  return (bound);
 }

 protected virtual void OnActiveChanged()
 {
 }

 protected void Throttle(TreeNode node)
 {
  if (changed == false)
  {
   return;
  }
  node.GetMagnitude();


  node.IsNegative();
 }

 public virtual void Reset2()
 {
 }

 public int GetMaxDepth()
 {
  return (maxDepth);
 }

 public void SetMaxDepth(int value)
 {
  maxDepth = value;
 }

 public bool GetAllowSwap()
 {
  return (allowSwap);
 }

 public void SetAllowSwap(bool value)
 {
  allowSwap = value;
 }

 public bool GetAllowMove()
 {
  return (allowMove);
 }

 public void SetAllowMove(bool value)
 {
  allowMove = value;
 }

 public bool GetSkipCheck()
 {
  return (skipCheck);
 }

 public void SetSkipCheck(bool value)
 {
  skipCheck = value;
 }

 public int GetMaxCost()
 {
  return (maxCost);
 }

 public void SetMaxCost(int value)
 {
  maxCost = value;
 }

 public bool GetIsActive()
 {
  return (isActive);
 }

 public void SetIsActive(bool value)
 {
  // OnActiveChanged runs only when the value actually changes.
  if (isActive != value)
  {
   isActive = value;
   OnActiveChanged();
  }
 }

 /// <summary>
 /// The dirty accessors read and write the public IsMarked field.
 /// </summary>
 public bool GetDirty()
 {
  return (IsMarked);
 }

 public void SetDirty(bool value)
 {
  IsMarked = value;
 }

 public bool GetIsLocked()
 {
  return (isLocked);
 }

 public void SetIsLocked(bool value)
 {
  isLocked = value;
 }

 public int GetDepthLimit()
 {
  return (depthLimit);
 }

 public void SetDepthLimit(int value)
 {
  depthLimit = value;
 }

 public double GetCostFactor()
 {
  return (costFactor);
 }

 public void SetCostFactor(double value)
 {
  costFactor = value;
 }

 public bool GetUseHeuristic()
 {
  return (useHeuristic);
 }

 public void SetUseHeuristic(bool value)
 {
  useHeuristic = value;
 }

 public ComponentTree GetNodeStore()
 {
  return (nodeStore);
 }

 public CutSequence GetSections()
 {
  return (sections);
 }

 public void SetSections(CutSequence value)
 {
  sections.CopyFrom(value);
 }

 public int GetSectionCount()
 {
  return (sections.GetCount());
 }

 /// <summary>
 /// The indexer is exposed under the name Chain and returns the section at that position.
 /// </summary>
 [System.Runtime.CompilerServices.IndexerName("Chain")]
 public NodeChain this[int index]
 {
  get
  {
   return (sections[index]);
  }
 }
}
