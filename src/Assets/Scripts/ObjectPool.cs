/*
 * A stack-based pool: Return resets an object and pushes it, and SimpleGetObject pops the latest
 * one but throws when empty, so check CanGetObject first.
 */
using System.Collections.Generic;

public class ObjectPool<T> where T : class, IPoolable
{
	private readonly Stack<T> _objects = new Stack<T>();

	public bool CanGetObject
	{
		get { return _objects.Count > 0; }
	}

	public T SimpleGetObject()
	{
		return _objects.Pop();
	}

	public void Return(T obj)
	{
		obj.ResetForPool();
		_objects.Push(obj);
	}

	public void Clear()
	{
		_objects.Clear();
	}
}
