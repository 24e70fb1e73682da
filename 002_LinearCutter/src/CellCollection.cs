/*
 * Stores Transform items in a list addressed by ushort ids offset from a base id fixed in the
 * constructor. The setters pad the list with nulls, so ids at or above the base can be assigned in
 * any order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class CellCollection {
  private ushort baseIndex;
  private List<Transform> items = new List<Transform>();

  public CellCollection(ushort firstId) {
    baseIndex = firstId;
  }

  /// <summary>
  /// Maps an id to a list slot by subtracting the base. For example, base 100 and id 103 give slot
  /// 3, and an id below the base gives a negative slot.
  /// </summary>
  private int ToListIndex(ushort id) {
    return id - BaseIndex();
  }

  private void Grow(int count) {
    for (int i = items.Count; i < count; i++) {
      items.Add(null);
    }
  }

  public void SetCell(ushort id, string name, string unit, double factor) {
    int index = ToListIndex(id);
    if (items.Count <= index) {
      Grow(index + 1);
    }
    items[index] = new ScaledConverter(name, unit, factor);
  }

  public void SetItem(ushort id, Transform item) {
    int index = ToListIndex(id);
    if (items.Count <= index) {
      Grow(index + 1);
    }
    items[index] = item;
  }

  public ushort BaseIndex() {
    return baseIndex;
  }

  public Transform GetItem(ushort id) {
    int index = ToListIndex(id);
    return items[index];
  }

  public int GetItemCount() {
    return items.Count;
  }

  /// <summary>
  /// This indexes by raw list position, not by id, so 0 is the cell whose id equals the base.
  /// </summary>
  public Transform this[int index] {
    get {
      return items[index];
    }
  }
}
