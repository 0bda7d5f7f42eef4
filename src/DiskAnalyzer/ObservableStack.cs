/*
 * A last-in, first-out stack built on an observable collection, so each push and pop raises a
 * change notification. The top is the last element.
 */
using System.Collections.ObjectModel;

namespace DiskAnalyzer;

public class ObservableStack<T> : ObservableCollection<T>
{
    public bool IsEmpty => Count == 0;

    public void Push(T item) => Add(item);

    public T Pop()
    {
        if (Count == 0) throw new InvalidOperationException();
        T item = this[Count - 1];
        RemoveAt(Count - 1);
        return item;
    }

    public T Peek()
    {
        if (Count == 0) throw new InvalidOperationException();
        return this[Count - 1];
    }
}
