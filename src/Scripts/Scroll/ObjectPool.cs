using System.Collections.Generic;

// Keeps released objects for reuse; Allocate makes a new one when none is kept.
public class ObjectPool<T> where T : class, new() {
	private readonly Stack<T> mFree = new Stack<T>();

	public ObjectPool(int size = 0) {
		for (int i = 0; i < size; ++i) {
			mFree.Push(new T());
		}
	}

	public T Allocate() {
		return mFree.Count > 0 ? mFree.Pop() : new T();
	}

	public void Release(T item) {
		if (item != null) {
			mFree.Push(item);
		}
	}
}
