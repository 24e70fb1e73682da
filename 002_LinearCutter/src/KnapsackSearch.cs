/*
 * Groups items by their value/weight key. For each key, from highest to lowest, it runs
 * PartitionedSolver with only that group available. It keeps the solution with the largest
 * selected value per key times capacity and copies it into selection, resultBound and
 * selectedWeight. The Listener's marks and available flags are reset when the search ends.
 */
using System.Collections;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class KnapsackSearch : ConstrainedSearchBase
{
  private BitArray bestSelections;
  private double bestLeftOverRation;

  public int resultCount;
  private PartitionedSolver hSolver = new PartitionedSolver();
  private IndexCollection profileSizeIndexes = new IndexCollection();
  private BucketIndex optimalSizeIndexes = new BucketIndex();

  public KnapsackSearch()
  {
  }
  private void EvaluateSizesByPattern()
  {
    optimalSizeIndexes.Clear();
    profileSizeIndexes.SetCount(GetItemCount());
    for (int i = 0; i < GetItemCount(); i++)
    {
      // Each item is filed under its own value/weight key, so RunSearch can step through the
      // distinct keys.
      profileSizeIndexes[i] = values[i] / weights[i];
      optimalSizeIndexes.Add(profileSizeIndexes[i], i);
    }
  }
  private void UpdateSelectionsBySize(int size)
  {
    // Only items whose key equals size stay unmarked and available to the solver.
    Listener.UnmarkAll();
    Listener.GetAvailableFlags().SetAll(false);
    for (int i = 0; i < GetItemCount(); i++)
    {
      if (profileSizeIndexes[i] == size)
      {
        Listener.Unmark(i);
        Listener.GetAvailableFlags()[i] = true;
      }
    }
  }
  private void UpdateBestEverEvaluation()
  {
    // Set volumes
    selectedWeight = 0;
    resultBound = 0;
    for (int i = 0; i < GetItemCount(); i++)
    {
      selection[i] = bestSelections[i];
      if (bestSelections[i])
      {
        resultBound += values[i];
        selectedWeight += weights[i];
      }
    }
  }
  private void UpdateBestSelections(int size)
  {
    double sizeInM = (double)size * (double)GetCapacity();
    double targetArea = 0;
    for (int i = 0; i < GetItemCount(); i++)
    {
      if (bestSelections[i])
      {
        targetArea += values[i];
      }
    }
    // Example: size 3 and capacity 10 give 30, and selected values summing to 24 give 0.8. That
    // replaces the best only if strictly larger.
    double leftOverRatio = targetArea / sizeInM;
    if (leftOverRatio > bestLeftOverRation)
    {
      UpdateBestEverEvaluation();
      bestLeftOverRation = leftOverRatio;
    }
  }
  private void TestSizeIndex(int size)
  {
    // Update cutter capacities
    UpdateSelectionsBySize(size);

    // Run evaluation
    hSolver.SetWeights(weights);
    hSolver.SetValues(values);
    hSolver.Listener = Listener;
    hSolver.SetCapacity(GetCapacity());
    hSolver.Solve();

    Listener.UnmarkAll();
    // The Listener's marks mirror the solver's picks, and bestSelections holds this run's picks
    // before scoring.
    for (int i = 0; i < GetItemCount(); i++)
    {
      if (hSolver[i])
      {
        Listener.Mark(i);
      }
    }
    for (int i = 0; i < GetItemCount(); i++)
    {
      bestSelections[i] = hSolver[i];
    }
    UpdateBestSelections(size);
  }
  protected override void RunSearch()
  {
    bestLeftOverRation = 0;
    EvaluateSizesByPattern();

    // Create base for solver
    bestSelections = new BitArray(weights.GetCount());

    // Multi fire solvers
    int optimalIndex;
    int optimalSize = optimalSizeIndexes.Max(out optimalIndex);
    while (!SortedMultiSet<int>.IsSentinel(optimalSize))
    {
      TestSizeIndex(optimalSize);

      // Forget current value
      optimalSize = optimalSizeIndexes.Floor(optimalSize - 1);
    }
    // Leaves the Listener with every item available and none marked.
    Listener.GetAvailableFlags().SetAll(true);
    Listener.UnmarkAll();
  }
}
