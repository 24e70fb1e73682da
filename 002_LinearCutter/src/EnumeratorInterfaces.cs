// The enumeration contract of Sequences.IntSequenceEnumerator: IDisposable, IEnumerator,
// IEnumerator<T>, IEnumerable and IEnumerable<T> under their own names, Current as a method

internal interface IDisposableHandle
{
 void Dispose();
}

internal interface IEnumeratorBase
{
 bool MoveNext();
 object Current();
 void Reset();
}

internal interface ITypedEnumerator<T> : IDisposableHandle, IEnumeratorBase
{
 /// <summary>
 /// Hides the base Current() so that typed callers get T instead of object.
 /// </summary>
 new T Current();
}

internal interface IEnumerableBase
{
 IEnumeratorBase OpenEnumerator();
}

internal interface ITypedEnumerable<T> : IEnumerableBase
{
 ITypedEnumerator<T> GetEnumerator();
}
