using System.Runtime.InteropServices;
/// <summary>
/// An object an observer registry keeps under its name and passes values to.
/// </summary>
[ComVisible(false)]
public interface IRangeAccessor {
  string GetName();
  void WriteValue(int Index, object Value);
  }
